/*
 * Loads a SECS message library from XML into the message tree, sets which edit menus are enabled,
 * validates edited data item values and writes the tree back to XML. Loading takes either a
 * user-chosen .bsm file or the embedded default resource and builds a three-level tree of
 * MessageNode objects. Under the top root sit transactions for odd (primary) functions, each
 * holding a header; replies with even functions become further headers under their matching
 * transaction, and LoadDataItem hangs the data items below each header. EnabledEditMenu reads the
 * selected node together with the shared mCutClipboard and mCopyClipboard fields. LoadLibrary and
 * ModifyDataItem raise mIsLoading and suspend tree drawing while they change nodes; loading and
 * saving both reset mIsEdited.
 */
using System;
using System.Data;
using System.Windows.Forms;

using System.IO;
using System.Xml;
using System.Text; 

using WELVOBEX.Tools.BasisSECSSimulator.Component;
using WELVOBEX.Tools.BasisSECSSimulator.Processor;


namespace WELVOBEX.Tools.BasisSECSSimulator.Forms
{
	public partial class FrmMain : System.Windows.Forms.Form
	{
		#region Private Method
		/// <summary>
		/// Starts from a baseline (send, insert, add and all paste items off; cut, copy and delete
		/// on), then widens or narrows it by node type and clipboard content. Each main-menu item
		/// is paired with a context-menu item and the two are always set alike.
		/// </summary>
		private void EnabledEditMenu(TreeNode pSelectNode)
		{
			mnuSendMessage.Enabled = false;
			ctmMnuSendMessage.Enabled = false;

			mnuInsertItem.Enabled = false;
			ctmMenuInsertItem.Enabled = false;
			mnuAddSubItem.Enabled = false;
			ctmMenuAddItem.Enabled = false;

			mnuCutItem.Enabled = true;
			mnuCopyItem.Enabled = true;
			mnuDeleteItem.Enabled = true;

			ctmMenuCutItem.Enabled = true;
			ctmMenuCopyItem.Enabled = true;
			ctmMenuDeleteItem.Enabled = true;

			mnuPasteChild.Enabled = false;
			mnuPasteNext.Enabled = false;
			mnuPastePrevious.Enabled = false;

			ctmMenuPasteChild.Enabled = false;
			ctmMenuPasteNext.Enabled = false;
			ctmMenuPastePrevious.Enabled = false;

			// DataItem Node
			if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eDataItem)
			{
				// Any data item accepts an inserted item; whether pasting is allowed depends on a
				// data item sitting in either clipboard.
				mnuInsertItem.Enabled = true;
				ctmMenuInsertItem.Enabled = true;

				// List Node
				if (((MessageNode)pSelectNode).ItemType == MessageNode.ITEM_TYPE_LIST)
				{
					// Cut Node
					if ((mCutClipboard != null && mCutClipboard.Type == MessageNode.eType.eDataItem) || 
						(mCopyClipboard != null && mCopyClipboard.Type == MessageNode.eType.eDataItem))
					{
						// A list can take the clipboard data item as a child or as a sibling
						// before or after it, and it can also gain sub-items.
						mnuPasteChild.Enabled = true;
						mnuPasteNext.Enabled = true;
						mnuPastePrevious.Enabled = true;

						ctmMenuPasteChild.Enabled = true;
						ctmMenuPasteNext.Enabled = true;
						ctmMenuPastePrevious.Enabled = true;
					}

					mnuAddSubItem.Enabled = true;
					ctmMenuAddItem.Enabled = true;
				}
				else // Binary,Boolean,Integer,Float
				{
					// Cut Node
					if ((mCutClipboard != null && mCutClipboard.Type == MessageNode.eType.eDataItem) || 
						(mCopyClipboard != null && mCopyClipboard.Type == MessageNode.eType.eDataItem))
					{
						// A scalar item cannot hold children, so a clipboard data item can only go
						// beside it.
						mnuPasteNext.Enabled = true;
						mnuPastePrevious.Enabled = true;

						ctmMenuPasteNext.Enabled = true;
						ctmMenuPastePrevious.Enabled = true;
					}
				}
				

			}
			else if (((MessageNode)pSelectNode).Type == MessageNode.eType.eTopRoot) // Top Root Node
			{
				// The top root cannot be cut, copied or deleted, and it only accepts a transaction
				// pasted as a child.
				mnuDeleteItem.Enabled = false;
				ctmMenuDeleteItem.Enabled = false;

				mnuCutItem.Enabled = false;
				mnuCopyItem.Enabled = false;

				ctmMenuCutItem.Enabled = false;
				ctmMenuCopyItem.Enabled = false;

				if ((mCutClipboard != null && mCutClipboard.Type == MessageNode.eType.eTransaction) || 
					(mCopyClipboard != null && mCopyClipboard.Type == MessageNode.eType.eTransaction))
				{
					mnuPasteChild.Enabled = true;
					ctmMenuPasteChild.Enabled = true;
				}
			}
			else if (((MessageNode)pSelectNode).Type == MessageNode.eType.eTransaction) // Transaction Node
			{

				// Send is enabled only while the driver is in some state other than DisConnected
				// and the transaction holds an odd-function header that this side may send. As
				// host, any header not marked equipment-to-host qualifies; as equipment, any
				// header not marked host-to-equipment qualifies. The first match is enough, so the
				// loop breaks.
				if (BeanFactory.SECSCom != null &&
					BeanFactory.SECSCom.DriverState != Comunicator.eDriverState.DisConnected)
				{
					foreach (TreeNode mNode in pSelectNode.Nodes)
					{

						if (FrmOpenParameters.Info.Position == FrmOpenParameters.Config.ePosition.EHOST && 
							((MessageNode)mNode).Direction != MessageNode.DIR_EQ_TO_HOST && 
							Convert.ToInt16(((MessageNode)mNode).Function) % 2 != 0)
						{
							mnuSendMessage.Enabled = true;
							ctmMnuSendMessage.Enabled = true;
							break;
						}
						else if (FrmOpenParameters.Info.Position == FrmOpenParameters.Config.ePosition.EQP &&
							((MessageNode)mNode).Direction != MessageNode.DIR_HOST_TO_EQ && 
							Convert.ToInt16(((MessageNode)mNode).Function) % 2 != 0)
						{
							mnuSendMessage.Enabled = true;
							ctmMnuSendMessage.Enabled = true;
							break;
						}
					}
				}


				// A transaction accepts a clipboard header as a child or a sibling.
				if ((mCutClipboard != null && mCutClipboard.Type == MessageNode.eType.eHeader) || 
					(mCopyClipboard != null && mCopyClipboard.Type == MessageNode.eType.eHeader))
				{
					mnuPasteChild.Enabled = true;
					mnuPasteNext.Enabled = true;
					mnuPastePrevious.Enabled = true;

					ctmMenuPasteChild.Enabled = true;
					ctmMenuPasteNext.Enabled = true;
					ctmMenuPastePrevious.Enabled = true;
				}

			}
			else
			{
				// The remaining node types (headers and any other type) lose cut and copy. Only a
				// header gains Add Sub Item, and a clipboard data item can be pasted into it or
				// beside it.
				if (((MessageNode)pSelectNode).Type == MessageNode.eType.eHeader)
				{
					mnuAddSubItem.Enabled = true;
					ctmMenuAddItem.Enabled = true;
				}

				mnuCutItem.Enabled = false;
				mnuCopyItem.Enabled = false;

				ctmMenuCutItem.Enabled = false;
				ctmMenuCopyItem.Enabled = false;

				// Cut Node
				if ((mCutClipboard != null && mCutClipboard.Type == MessageNode.eType.eDataItem) || 
					(mCopyClipboard != null && mCopyClipboard.Type == MessageNode.eType.eDataItem))
				{
					mnuPasteChild.Enabled = true;
					mnuPasteNext.Enabled = true;
					mnuPastePrevious.Enabled = true;

					ctmMenuPasteChild.Enabled = true;
					ctmMenuPasteNext.Enabled = true;
					ctmMenuPastePrevious.Enabled = true;
				}

			}

			// Move up and down stay on unless the node has no sibling in that direction; a node
			// with no siblings can move neither way.
			mnuGotoDown.Enabled = true;
			mnuGotoUp.Enabled = true;


			ctmMenuGotoDown.Enabled = true;
			ctmMenuGotoUp.Enabled = true;

			// First Node
			if (pSelectNode.PrevNode == null)
			{
				mnuGotoUp.Enabled = false;
				ctmMenuGotoUp.Enabled = false;
			}

			// Last Node
			if (pSelectNode.NextNode == null)
			{
				mnuGotoDown.Enabled = false;
				ctmMenuGotoDown.Enabled = false;
			}
		}


		/// <summary>
		/// With pIsDefault true, loads the embedded default library and names the root "UNDEFINE".
		/// Otherwise it asks for a file and names the root after it, and returns at once if the
		/// dialog is cancelled, because the file name is then empty.
		/// </summary>
		private void LoadLibrary(bool pIsDefault)
		{
			String mFileName = String.Empty;

			if (!pIsDefault)
			{
				using (OpenFileDialog mLoadDialog = new OpenFileDialog())
				{
					mLoadDialog.Filter = "Basis SECS Simulator(*.bsm)|*.bsm";
					mLoadDialog.ShowDialog(this);
					if (mLoadDialog.FileName.Trim().Equals(String.Empty) == true)
						return;

					mFileName = mLoadDialog.FileName;

					// mBsmFileName keeps the chosen path only for a .bsm extension (any case); any
					// other extension clears it.
					if (mLoadDialog.FileName.ToUpper().EndsWith(".BSM")==true)
						mBsmFileName = mLoadDialog.FileName;
					else
						mBsmFileName = String.Empty;
				}
				if (mFileName.Length<=0)return;
			}

			// Drawing is suspended and mIsLoading raised outside the try, and both are restored
			// after the catch, so they are reset even when loading fails.
			trvMessages.BeginUpdate();
			mIsLoading = true;

			try
			{
				XmlDocument mTreeLibrary = new XmlDocument();
				// With no resolver, the parser does not fetch external resources that the XML
				// refers to.
				mTreeLibrary.XmlResolver = null;
				if (!pIsDefault)
				{
					mTreeLibrary.Load(mFileName);
				}
				else
				{
					// The resource bytes are decoded with the system default code page before
					// parsing.
					mTreeLibrary.LoadXml(Encoding.Default.GetString(WELVOBEX.Tools.Properties.Resources.Default));
				}

				// The old tree is cleared only after the XML has parsed, so a malformed file
				// leaves the previous tree in place. A failure later in the build leaves a partly
				// filled tree.
				trvMessages.Nodes.Clear();

				MessageNode mTopRoot = new MessageNode();
				mTopRoot.Type = MessageNode.eType.eTopRoot;
				if (!pIsDefault)
				{
					FileInfo fileinfo = new FileInfo(mFileName);
					mTopRoot.ItemName = fileinfo.Name;
					fileinfo = null;
				}
				else
				{
					mTopRoot.ItemName = "UNDEFINE";
				}
				mTopRoot.ImageKey = "TopRoot";
				mTopRoot.SelectedImageKey = mTopRoot.ImageKey; 
				trvMessages.Nodes.Add(mTopRoot);

				string mName,mStream,mFunction,mDirection,mDescription;
				MessageNode mRoot = null;
				MessageNode mItem;

				//Transaction Node
				foreach (XmlNode xnTransation in mTreeLibrary.DocumentElement.ChildNodes)
				{
					mName = xnTransation.Name;
						
					// Every top-level element needs data/stream, function, direction and
					// description. A missing one throws a NullReferenceException, and a
					// non-numeric function throws in Convert.ToInt16; both end in the error box.
					mStream = xnTransation.SelectSingleNode("data").SelectSingleNode("stream").InnerText;
					mFunction = xnTransation.SelectSingleNode("data").SelectSingleNode("function").InnerText; 
					mDirection = xnTransation.SelectSingleNode("data").SelectSingleNode("direction").InnerText;
					mDescription = xnTransation.SelectSingleNode("data").SelectSingleNode("description").InnerText; 

					if (Convert.ToInt16(mFunction) % 2 != 0)
					{
						mRoot = new MessageNode();
						mRoot.Type = MessageNode.eType.eTransaction;
						mRoot.ItemName = mName;
						mRoot.Stream = mStream;
						mRoot.Function = mFunction;
						mRoot.Direction = mDirection;
						mRoot.Description = mDescription;
						mRoot.ImageKey = "Transaction";
						mRoot.SelectedImageKey = mRoot.ImageKey; 
						mTopRoot.Nodes.Add(mRoot);
						
						// The header repeats the transaction's fields, so the transaction's first
						// child describes the primary message itself.
						mItem = new MessageNode();
						mItem.Type = MessageNode.eType.eHeader;
						mItem.ItemName = mName;
						mItem.Stream = mStream;
						mItem.Function = mFunction;
						mItem.Direction = mDirection;
						mItem.Description = mDescription;
						mItem.ImageKey = "Header";
						mItem.SelectedImageKey = mItem.ImageKey; 
						mRoot.Nodes.Add(mItem);

						LoadDataItem(ref mItem,xnTransation.SelectSingleNode("structure"));
					}

				}

				//Transaction Node (Reply)



				foreach (XmlNode xmlCur in mTreeLibrary.DocumentElement.ChildNodes)
				{
					// Reply pass: each even function is matched to a transaction with the same
					// stream text whose function text equals the reply function minus one. For
					// example, stream "1", function "2" matches stream "1", function "1". The
					// comparison is on strings, so a primary stored as "01" would not match.
					mFunction = xmlCur.SelectSingleNode("data").SelectSingleNode("function").InnerText; 
					if ((Convert.ToInt16(mFunction) % 2 == 0))
					{
						mName = xmlCur.Name;
												
						mStream = xmlCur.SelectSingleNode("data").SelectSingleNode("stream").InnerText;
						mDirection = xmlCur.SelectSingleNode("data").SelectSingleNode("direction").InnerText; 
						mDescription = xmlCur.SelectSingleNode("data").SelectSingleNode("description").InnerText; 

						foreach (TreeNode trvNode in trvMessages.Nodes[0].Nodes)
						{
							if (((MessageNode)trvNode).Stream == mStream && 
								((MessageNode)trvNode).Function == Convert.ToString(Convert.ToInt16(mFunction) -1))
							{
								// The condition reduces to this: the primary is bidirectional, or
								// the reply runs the opposite way. A reply with the same direction
								// as a one-way primary is dropped. If several transactions share
								// the stream and function, the reply is added under each one.
								if ((((MessageNode)trvNode).Direction == MessageNode.BIDARROW) ||
									(((MessageNode)trvNode).Direction != MessageNode.BIDARROW && 
									((MessageNode)trvNode).Direction != mDirection))
								{

									mItem = new MessageNode();
									mItem.Type = MessageNode.eType.eHeader;
									mItem.ItemName = mName;
									mItem.Stream = mStream;
									mItem.Function = mFunction;
									mItem.Direction = mDirection;
									mItem.Description = mDescription;
									mItem.ImageKey = "Header";
									mItem.SelectedImageKey = mItem.ImageKey; 
									trvNode.Nodes.Add(mItem);

									LoadDataItem(ref mItem,xmlCur.SelectSingleNode("structure"));
								}
							}
						}
					}
				}

				mTopRoot.Expand();

				mTreeLibrary = null;

				// Only a successful load enables Save and Save As and clears the edited flag.
				mnuSave.Enabled = true;
				mnuSaveAs.Enabled = true;
				mIsEdited = false;

			}
			catch (Exception ex)
			{
				MessageBox.Show(this,ex.Message,"Error",MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			trvMessages.EndUpdate();
			mIsLoading = false;
		}

		
		/// <summary>
		/// Turns each child element of pNode into a data item under pParent and recurses for lists.
		/// Every element needs name, fixed and description attributes, and fixed ones also need
		/// length. ASCII and String both map to the ASCII type, and any other unknown element name
		/// is taken as the item type as it stands. Unfixed items get defaults: empty text, "TRUE"
		/// for Boolean and "|" for ASCII.
		/// </summary>
		private void LoadDataItem(ref MessageNode pParent,XmlNode pNode)
		{
			//DataItem Node
			foreach (XmlNode xnItem in pNode.ChildNodes)
			{
				MessageNode mItem = new MessageNode();
				mItem.Type = MessageNode.eType.eDataItem;
				mItem.ItemName =xnItem.Attributes.GetNamedItem("name").InnerText;

				if (xnItem.Attributes.GetNamedItem("fixed").InnerText.ToUpper() =="YES")
					mItem.Fixed = true;
				else
					mItem.Fixed = false;

				mItem.Description = xnItem.Attributes.GetNamedItem("description").InnerText;
				
				if (mItem.Fixed ==true)
					mItem.Length = Convert .ToInt32(xnItem.Attributes.GetNamedItem("length").InnerText);
				else
					mItem.Length = 1;

				if (xnItem.Name.Equals("List"))
				{
					mItem.ItemType = MessageNode.ITEM_TYPE_LIST;
				}
				else if (xnItem.Name .Equals("Binary"))
				{
					mItem.ItemType = MessageNode.ITEM_TYPE_BINARY;
					if (mItem.Fixed ==true)
						mItem.Value = xnItem.InnerText;
					else
						mItem .Value = String.Empty;
				}
				else if (xnItem.Name .Equals("Boolean"))
				{
					mItem.ItemType = MessageNode.ITEM_TYPE_BOOLEAN;
					if (mItem.Fixed ==true)
						mItem.Value = xnItem.InnerText; 
					else
						mItem .Value = "TRUE";
				}
				else if (xnItem.Name .Equals("ASCII"))
				{
					mItem.ItemType = MessageNode.ITEM_TYPE_ASCII;
					if (mItem.Fixed ==true)
						mItem.Value = xnItem.InnerText.PadRight(mItem.Length); 
					else
						mItem .Value ="|";
				}
				else if (xnItem.Name .Equals("String"))
				{
					mItem.ItemType = MessageNode.ITEM_TYPE_ASCII;
					if (mItem.Fixed ==true)
						mItem.Value = xnItem.InnerText.PadRight(mItem.Length); 
					else
						mItem .Value ="|";
				}
				else
				{
					mItem.ItemType = xnItem.Name;
					if (mItem.Fixed ==true)
						mItem.Value = xnItem.InnerText; 
					else
						mItem .Value = String .Empty;
				}

				if (xnItem.Name .Equals("List"))
				{
					mItem.ImageKey ="List";
					mItem.SelectedImageKey = mItem.ImageKey;
					LoadDataItem(ref mItem,xnItem);
					// A list's length is recounted from its loaded children, replacing the length
					// read from the attribute.
					mItem.Length=mItem.Nodes.Count;
				}
				else
				{
					mItem.ImageKey = "DataItem";
					mItem.SelectedImageKey = mItem.ImageKey; 
				}

				pParent.Nodes.Add(mItem);
			}
		}

		/// <summary>
		/// Applies an edit to one node. A list that still has children cannot be changed to another
		/// type, and the method returns before touching any flags. The image is reset first, and
		/// only the list branch replaces it.
		/// </summary>
		private void ModifyDataItem(ref MessageNode pNode,string pItemType,string pItemName,string pValue)
		{
			if (pNode.ItemType==MessageNode.ITEM_TYPE_LIST && pItemType !=MessageNode.ITEM_TYPE_LIST && pNode.Nodes .Count>0)
				return;

			trvMessages.BeginUpdate();
			mIsLoading = true;

			pNode.ItemType = pItemType;
			pNode.ItemName =pItemName; 

			pNode.ImageKey = "DataItem";
			pNode.SelectedImageKey = pNode.ImageKey;

			if (pItemType==MessageNode.ITEM_TYPE_LIST)
			{
				pNode.Length=pNode.Nodes.Count;
				pNode.Value = string.Empty;
				pNode.ImageKey ="List";
				pNode.SelectedImageKey = pNode.ImageKey;
			}
			else if (pItemType==MessageNode.ITEM_TYPE_ASCII)
			{
				pNode.Value =pValue;
				// ASCII length is the byte count in the default code page, not the character
				// count.
				pNode.Length= Encoding.Default.GetByteCount(pValue);

				Console.WriteLine(pNode.Length);
			}
			else if (pItemType !=MessageNode.ITEM_TYPE_BOOLEAN)
			{
				string mValueText = string.Empty; 
				// Numeric values are '|'-separated. Each element is parsed for the chosen type,
				// and the comparisons have no effect, so only whether the parse throws matters. A
				// failing element becomes empty but keeps its slot. For UINT1, "1|x|300" becomes
				// "1||", Length 3. Empty input gives one empty element, Length 1.
				string[] mArr = pValue.Trim().Split(Convert.ToChar("|"));
				for (int i=0;i<mArr.Length;i++)
				{
					try
					{
												
						// Check Item Type Conver Data Char
						if (pItemType==MessageNode.ITEM_TYPE_BINARY || pItemType == MessageNode.ITEM_TYPE_UINT1)
						{
							// Check Char is Number
							if (Byte.Parse(mArr[i]) == Byte.Parse(mArr[i].ToString()))
							{
							}
						}
						else if (pItemType==MessageNode.ITEM_TYPE_UINT2)
						{
							// Check Char is Number
							if (UInt16.Parse(mArr[i]) == UInt16.Parse(mArr[i].ToString()))
							{
							
							}
						}
						else if (pItemType==MessageNode.ITEM_TYPE_UINT4)
						{
							// Check Char is Number
							if (UInt32.Parse(mArr[i]) == UInt32.Parse(mArr[i].ToString()))
							{
							
							}
						}
						else if (pItemType==MessageNode.ITEM_TYPE_UINT8)
						{
							// Check Char is Number
							if (UInt64.Parse(mArr[i]) == UInt64.Parse(mArr[i].ToString()))
							{
							
							}
						}
						else if (pItemType==MessageNode.ITEM_TYPE_INT1)
						{
							// Check Char is Number
							if (SByte.Parse(mArr[i]) == SByte.Parse(mArr[i].ToString()))
							{
							
							}
						}
						else if (pItemType==MessageNode.ITEM_TYPE_INT2)
						{
							// Check Char is Number
							if (Int16.Parse(mArr[i]) == Int16.Parse(mArr[i].ToString()))
							{
								
							}
						}
						else if (pItemType==MessageNode.ITEM_TYPE_INT4)
						{
							// Check Char is Number
							if (Int32.Parse(mArr[i]) == Int32.Parse(mArr[i].ToString()))
							{
								
							}
						}
						else if (pItemType==MessageNode.ITEM_TYPE_INT8)
						{
							// Check Char is Number
							if (Int64.Parse(mArr[i]) == Int64.Parse(mArr[i].ToString()))
							{
								
							}
						}
						else if (pItemType==MessageNode.ITEM_TYPE_FLOAT4)
						{
							// Check Char is Number
							if (Single.Parse(mArr[i]) == Single.Parse(mArr[i].ToString()))
							{
								
							}
						}
						else if (pItemType==MessageNode.ITEM_TYPE_FLOAT8)
						{
							// Check Char is Number
							Double.Parse(mArr[i]);
						}
					}
					catch(Exception)
					{
						mArr[i]=string.Empty;
					}

					mValueText += (i > 0 ? "|" :string.Empty)  + mArr[i];
				}
				// Length is the number of elements, including the ones emptied by a failed parse.
				pNode.Length = mArr.Length;
				pNode.Value = mValueText;
				
			}
			else // Boolean
			{
				string mValueText = string.Empty; 
				// Boolean elements reading TRUE or FALSE in any case are kept as typed. Other
				// integers become "True" (nonzero) or "False" (zero), and anything unparsable
				// becomes "TRUE". So "1|0|abc|false" becomes "True|False|TRUE|false", Length 4.
				string[] mArr = pValue.Trim().Split(Convert.ToChar("|"));
				for (int i=0;i<mArr.Length;i++)
				{
					try 
					{
						// Convert To Boolean
						if (mArr[i].ToUpper() != "TRUE" && mArr[i].ToUpper() != "FALSE")
							mArr[i]= Convert.ToBoolean(Int64.Parse(mArr[i])).ToString();
					}
					catch (Exception)
					{
						mArr[i] = "TRUE";
					}
					mValueText += (mValueText != string.Empty ? "|" :string.Empty)  + mArr[i];
				}
				pNode.Length = mArr.Length;
				pNode.Value =mValueText;
			}

			mIsLoading = false;
			trvMessages.EndUpdate();
		}

		
		/// <summary>
		/// Builds a fresh document with a root element and hands each transaction under the top
		/// root to CreateTransaction, which adds to that document. On the first exception it shows
		/// the message and returns false without writing the file. Exceptions from writing the file
		/// itself are not caught here. On success it clears mIsEdited and confirms.
		/// </summary>
		private bool Save(string pFileName)
		{
			XmlDocument mTreeLibrary = new XmlDocument();
			mTreeLibrary.LoadXml("<?xml version=\"1.0\"?><root/>"); 

			foreach (TreeNode trvNode in trvMessages.Nodes[0].Nodes)
			{
				try
				{
					CreateTransaction(ref mTreeLibrary,trvNode);
				}
				catch (Exception ex)
				{
					MessageBox.Show(this,ex.Message,"Error",MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}

			mTreeLibrary.Save(pFileName);
			mIsEdited = false;
			mTreeLibrary = null;

			MessageBox.Show(this,"Message library has been saved.","Information",MessageBoxButtons.OK, MessageBoxIcon.Information);

			return true;
		}
		#endregion
	}
}
