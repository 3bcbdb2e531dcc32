/*
 * Handles editing, saving and sending of the SECS message tree in the main form. The paste
 * handlers insert a clone of the cut or copied node next to the selected node, set mIsEdited, and
 * keep a list parent's Length equal to its child count. Save routes through Save As until a file
 * name has been remembered, and Send passes one child of the selected transaction to
 * BeanFactory.SECSCom. CreateEvent wires every menu, context menu, tree and editor event and fills
 * mHsTypeButtons. CreateTransaction and CreateDataItem turn a header node's children into XML
 * elements recursively, and DoubleBufferedOnControls switches on double buffering for nested
 * controls.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.Remoting;
using System.Xml;

using WELVOBEX.Tools.BasisSECSSimulator.Processor;
using WELVOBEX.Tools.BasisSECSSimulator.Component;

namespace WELVOBEX.Tools.BasisSECSSimulator.Forms
{
	public partial class FrmMain : Form
	{
        #region Procedure
        //
        //*********************************************************************
        //
        private void mnuPasteNext_Click(object sender, EventArgs e)
        {
            // A paste needs a selected node, because the new node is inserted among that node's
            // siblings.
            if (trvMessages.SelectedNode == null)
                return;

            // With both clipboards empty there is nothing to paste, so the tree is left untouched.
            if (mCopyClipboard == null && mCutClipboard == null)
                return;

            // Repainting is suspended until the EndUpdate at the end of the method. No return
            // comes between the two calls, so the tree is always redrawn.
            trvMessages.BeginUpdate();
            MessageNode nNode = null;
            // The cut clipboard takes precedence when both are set. It is cleared after one paste,
            // while the copy clipboard is kept, so a copied node can be pasted many times but a
            // cut node only once.
            if (mCutClipboard != null)
            {
                // Only transaction and data item nodes are paste targets. For any other selected
                // type nothing is inserted, but the edited flag is still set and the cut clipboard
                // is still cleared.
                if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eTransaction)
                {
                    // A clone is inserted rather than the clipboard node itself, so the clipboard
                    // object never becomes part of the tree.
                    nNode = (MessageNode)mCutClipboard.Clone();
                    // The name gets a prefix, so an item named "Count" is pasted as
                    // "Copy_of_Count". CreateTransaction uses a transaction's ItemName as an XML
                    // element name, so the prefixed name must stay valid there.
                    nNode.ItemName = "Copy_of_" + nNode.ItemName;
                    // Inserting at Index + 1 places the node directly after the selected sibling.
                    // For example, with the selection at index 2 the clone goes to index 3, and
                    // the former index 3 moves to 4. The selected node needs a parent for this
                    // insert.
                    trvMessages.SelectedNode.Parent.Nodes.Insert(trvMessages.SelectedNode.Index + 1, nNode);
                }
                else if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eDataItem)
                {
                    nNode = (MessageNode)mCutClipboard.Clone();
                    nNode.ItemName = "Copy_of_" + nNode.ItemName;
                    trvMessages.SelectedNode.Parent.Nodes.Insert(trvMessages.SelectedNode.Index + 1, nNode);

                    // A list parent's Length is kept equal to its number of children. A list
                    // holding 3 items reports Length 4 after the paste. Non-list parents are left
                    // as they are.
                    if (((MessageNode)trvMessages.SelectedNode.Parent).ItemType == MessageNode.ITEM_TYPE_LIST)
                        ((MessageNode)trvMessages.SelectedNode.Parent).Length = ((MessageNode)trvMessages.SelectedNode.Parent).Nodes.Count;
                }

                mCutClipboard = null;
            }
            else if (mCopyClipboard != null)
            {
                if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eTransaction)
                {
                    nNode = (MessageNode)mCopyClipboard.Clone();
                    nNode.ItemName = "Copy_of_" + nNode.ItemName;
                    trvMessages.SelectedNode.Parent.Nodes.Insert(trvMessages.SelectedNode.Index + 1, nNode);
                }
                else if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eDataItem)
                {
                    nNode = (MessageNode)mCopyClipboard.Clone();
                    nNode.ItemName = "Copy_of_" + nNode.ItemName;
                    trvMessages.SelectedNode.Parent.Nodes.Insert(trvMessages.SelectedNode.Index + 1, nNode);

                    if (((MessageNode)trvMessages.SelectedNode.Parent).ItemType == MessageNode.ITEM_TYPE_LIST)
                        ((MessageNode)trvMessages.SelectedNode.Parent).Length = ((MessageNode)trvMessages.SelectedNode.Parent).Nodes.Count;
                }
            }

            // Marks the tree as changed since the last save.
            mIsEdited = true;
            trvMessages.EndUpdate();
        }

        /// <summary>
        /// Same as mnuPasteNext_Click, except that the clone is inserted at the selected node's own
        /// index. The selected node is pushed down one place: with the selection at index 2, the
        /// clone takes index 2 and the selection moves to 3.
        /// </summary>
        private void mnuPastePrevious_Click(object sender, EventArgs e)
        {
            if (trvMessages.SelectedNode == null)
                return;

            if (mCopyClipboard == null && mCutClipboard == null)
                return;

            trvMessages.BeginUpdate();
            MessageNode nNode = null;
            if (mCutClipboard != null)
            {
                if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eTransaction)
                {
                    nNode = (MessageNode)mCutClipboard.Clone();
                    nNode.ItemName = "Copy_of_" + nNode.ItemName;
                    trvMessages.SelectedNode.Parent.Nodes.Insert(trvMessages.SelectedNode.Index, nNode);
                }
                else if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eDataItem)
                {
                    nNode = (MessageNode)mCutClipboard.Clone();
                    nNode.ItemName = "Copy_of_" + nNode.ItemName;
                    trvMessages.SelectedNode.Parent.Nodes.Insert(trvMessages.SelectedNode.Index, nNode);

                    // As in the paste-next case, a list parent's Length is recounted after the
                    // insertion, so it includes the new child.
                    if (((MessageNode)trvMessages.SelectedNode.Parent).ItemType == MessageNode.ITEM_TYPE_LIST)
                        ((MessageNode)trvMessages.SelectedNode.Parent).Length = ((MessageNode)trvMessages.SelectedNode.Parent).Nodes.Count;
                }

                // Clearing the cut clipboard here makes the same cut node unavailable for a second
                // paste.
                mCutClipboard = null;
            }
            else if (mCopyClipboard != null)
            {
                if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eTransaction)
                {
                    nNode = (MessageNode)mCopyClipboard.Clone();
                    nNode.ItemName = "Copy_of_" + nNode.ItemName;
                    trvMessages.SelectedNode.Parent.Nodes.Insert(trvMessages.SelectedNode.Index, nNode);
                }
                else if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eDataItem)
                {
                    nNode = (MessageNode)mCopyClipboard.Clone();
                    nNode.ItemName = "Copy_of_" + nNode.ItemName;
                    trvMessages.SelectedNode.Parent.Nodes.Insert(trvMessages.SelectedNode.Index, nNode);

                    if (((MessageNode)trvMessages.SelectedNode.Parent).ItemType == MessageNode.ITEM_TYPE_LIST)
                        ((MessageNode)trvMessages.SelectedNode.Parent).Length = ((MessageNode)trvMessages.SelectedNode.Parent).Nodes.Count;
                }
            }

            mIsEdited = true;
            trvMessages.EndUpdate();
        }

        /// <summary>
        /// Asks for a target file and saves the tree there. The Filter restricts the dialog to
        /// files ending in BSM_EXT.
        /// </summary>
        private void mnuSaveAs_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog nSave = new SaveFileDialog())
            {
                nSave.Filter = "Basis BSM(BASIS Standard Message File)|*" + BSM_EXT;
                // The dialog result is not checked. A cancelled fresh dialog leaves FileName
                // empty, and the test below catches that case.
                nSave.ShowDialog(this);

                if (!nSave.FileName.Trim().Equals(""))
                {
                    // Save reports success as a bool. The path is remembered only on success, so a
                    // later plain Save writes to the same file.
                    if (Save(nSave.FileName))
                        mBsmFileName = nSave.FileName;
                }
            }
        }

        private void mnuSave_Click(object sender, EventArgs e)
        {
            // An empty mBsmFileName means the tree has not been saved successfully yet, so the
            // user is asked for a name. The null arguments are passed on, and mnuSaveAs_Click does
            // not read them.
            if (mBsmFileName == string.Empty)
                mnuSaveAs_Click(null, null);
            else
                Save(mBsmFileName);
        }

        /// <summary>
        /// Sends one request message from the selected transaction through BeanFactory.SECSCom.
        /// </summary>
        private void mnuSendMessage_Click(object sender, EventArgs e)
        {
            if (trvMessages.SelectedNode == null)
                return;

            // Nothing is sent without a communicator, or while its driver state is DisConnected.
            if (BeanFactory.SECSCom == null || BeanFactory.SECSCom.DriverState == Comunicator.eDriverState.DisConnected)
                return;

            // Only a selected transaction is handled; any other selected node type is ignored.
            if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eTransaction)
            {
                foreach (TreeNode nNode in trvMessages.SelectedNode.Nodes)
                {
                    //EST
                    if (FrmOpenParameters.Info.Position == FrmOpenParameters.Config.ePosition.EQP)
                    {
                        // In the EQP role, children marked DIR_HOST_TO_EQ are skipped. The host
                        // branch below does the same with DIR_EQ_TO_HOST.
                        if (((MessageNode)nNode).Direction != MessageNode.DIR_HOST_TO_EQ)
                        {
                            // In SECS an odd function number marks a primary message and an even
                            // one a reply, so only the first odd-function child that fits the role
                            // is sent. The break stops after that send. Convert.ToByte throws if
                            // Function is not a number from 0 to 255.
                            if (Convert.ToByte(((MessageNode)nNode).Function) % 2 != 0)
                            {
                                BeanFactory.SECSCom.SendRequest(nNode);
                                break;
                            }
                        }
                    }
                    //Host
                    else
                    {
                        // In the host role, children marked DIR_EQ_TO_HOST are skipped; otherwise
                        // the same odd-function rule applies as in the EQP branch.
                        if (((MessageNode)nNode).Direction != MessageNode.DIR_EQ_TO_HOST)
                        {
                            if (Convert.ToByte(((MessageNode)nNode).Function) % 2 != 0)
                            {
                                BeanFactory.SECSCom.SendRequest(nNode);
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Check Function
        /// <summary>
        /// trnsaction의 정상 동작을 판단한다.
        /// </summary>
        private void CheckTransaction(TreeNode pTransactionNode)
        {
            // The transaction turns black as soon as one child has an odd function number, meaning
            // a primary message. If no child does, or there are no children at all, it turns red.
            // A Function value that is not numeric makes Convert.ToInt16 throw.
            foreach (TreeNode node in pTransactionNode.Nodes)
            {
                if (Convert.ToInt16(((MessageNode)node).Function) % 2 != 0)
                {
                    pTransactionNode.ForeColor = System.Drawing.Color.Black;
                    return;
                }
            }

            pTransactionNode.ForeColor = System.Drawing.Color.Red;
        }
        #endregion

        #region Initialize
        //
        //*********************************************************************
        //
        private void CreateEvent()
        {
            // The application-exit handler is registered here as well, so calling CreateEvent
            // twice would run every handler twice.
            Application.ApplicationExit += new System.EventHandler(Application_ApplicationExit);

            //Menu
            mnuLoadLibrary.Click += new System.EventHandler(mnuLoadLibrary_Click);
            // Each menu item and its context-menu twin get the same handler, so both entry points
            // behave identically.
            mnuSave.Click += new System.EventHandler(mnuSave_Click);
            mnuSaveAs.Click += new System.EventHandler(mnuSaveAs_Click);
            mnuExit.Click += new System.EventHandler(mnuExit_Click);
            mnuSendMessage.Click += new System.EventHandler(mnuSendMessage_Click);
            ctmMnuSendMessage.Click += new System.EventHandler(mnuSendMessage_Click);
            mnuInsertItem.Click += new System.EventHandler(mnuInsertItem_Click);
            ctmMenuInsertItem.Click += new System.EventHandler(mnuInsertItem_Click);
            mnuAddSubItem.Click += new System.EventHandler(mnuAddSubItem_Click);
            ctmMenuAddItem.Click += new System.EventHandler(mnuAddSubItem_Click);
            mnuDeleteItem.Click += new System.EventHandler(mnuDeleteItem_Click);
            ctmMenuDeleteItem.Click += new System.EventHandler(mnuDeleteItem_Click);
            mnuCopyItem.Click += new System.EventHandler(mnuCopyItem_Click);
            ctmMenuCopyItem.Click += new System.EventHandler(mnuCopyItem_Click);
            mnuCutItem.Click += new System.EventHandler(mnuCutItem_Click);
            ctmMenuCutItem.Click += new System.EventHandler(mnuCutItem_Click);
            mnuPastePrevious.Click += new System.EventHandler(mnuPastePrevious_Click);
            ctmMenuPastePrevious.Click += new System.EventHandler(mnuPastePrevious_Click);
            mnuPasteNext.Click += new System.EventHandler(mnuPasteNext_Click);
            ctmMenuPasteNext.Click += new System.EventHandler(mnuPasteNext_Click);
            mnuPasteChild.Click += new System.EventHandler(mnuPasteChild_Click);
            ctmMenuPasteChild.Click += new System.EventHandler(mnuPasteChild_Click);
            mnuGotoUp.Click += new System.EventHandler(mnuGotoUp_Click);
            ctmMenuGotoUp.Click += new System.EventHandler(mnuGotoUp_Click);
            mnuGotoDown.Click += new System.EventHandler(mnuGotoDown_Click);
            ctmMenuGotoDown.Click += new System.EventHandler(mnuGotoDown_Click);
            mnuOpenParameters.Click += new System.EventHandler(mnuOpenParameters_Click);
            mnuOpenConnection.Click += new System.EventHandler(mnuOpenConnection_Click);
            mnuCloseConnection.Click += new System.EventHandler(mnuCloseConnection_Click);
            mnuAbout.Click += new System.EventHandler(mnuAbout_Click);
            mnuHelpView.Click += new System.EventHandler(mnuHelpView_Click);

            //Tree View
            trvMessages.ContextMenuStrip = ctmDataItem;
            // The tree's context menu is ctmDataItem, and clicks and key releases on the tree are
            // routed to its handlers.
            trvMessages.NodeMouseClick += new TreeNodeMouseClickEventHandler(trvMessages_NodeMouseClick);
            trvMessages.KeyUp += new KeyEventHandler(trvMessages_KeyUp);

            //Transaction List
            txtStream.KeyPress += new KeyPressEventHandler(NeedNumberInputBox_KeyPress);
            // The stream and function boxes share one KeyPress handler.
            txtFunction.KeyPress += new KeyPressEventHandler(NeedNumberInputBox_KeyPress);

            btnAddHeader.Click += new System.EventHandler(btnAddHeader_Click);
            btnChangeHeader.Click += new System.EventHandler(btnChangeHeader_Click);
            btnAddTransaction.Click += new System.EventHandler(btnAddTransaction_Click);
            btnChangeTransaction.Click += new System.EventHandler(btnChangeTransaction_Click);
            
            //DataItem
            mHsTypeButtons = new Hashtable();
            // mHsTypeButtons maps each item-type constant to its radio button. Hashtable.Add
            // throws on a duplicate key, so these constants must all be distinct.
            mHsTypeButtons.Add(MessageNode.ITEM_TYPE_LIST, rdbList);
            mHsTypeButtons.Add(MessageNode.ITEM_TYPE_ASCII, rdbAscii);
            mHsTypeButtons.Add(MessageNode.ITEM_TYPE_BINARY, rdbBinary);
            mHsTypeButtons.Add(MessageNode.ITEM_TYPE_BOOLEAN, rdbBool);
            mHsTypeButtons.Add(MessageNode.ITEM_TYPE_INT1, rdbI1);
            mHsTypeButtons.Add(MessageNode.ITEM_TYPE_INT2, rdbI2);
            mHsTypeButtons.Add(MessageNode.ITEM_TYPE_INT4, rdbI4);
            mHsTypeButtons.Add(MessageNode.ITEM_TYPE_INT8, rdbI8);
            mHsTypeButtons.Add(MessageNode.ITEM_TYPE_UINT1, rdbU1);
            mHsTypeButtons.Add(MessageNode.ITEM_TYPE_UINT2, rdbU2);
            mHsTypeButtons.Add(MessageNode.ITEM_TYPE_UINT4, rdbU4);
            mHsTypeButtons.Add(MessageNode.ITEM_TYPE_UINT8, rdbU8);
            mHsTypeButtons.Add(MessageNode.ITEM_TYPE_FLOAT4, rdbF4);
            mHsTypeButtons.Add(MessageNode.ITEM_TYPE_FLOAT8, rdbF8);

            // Every type radio button gets the same CheckedChanged handler. The Hashtable's
            // enumeration order does not matter here, because each button is only subscribed.
            IEnumerator enumButtons = mHsTypeButtons.Values.GetEnumerator();
            while (enumButtons.MoveNext())
                ((RadioButton)(enumButtons.Current)).CheckedChanged += new System.EventHandler(TypeButtons_CheckedChanged);

            txtItemName.TextChanged += new System.EventHandler(txtItemName_TextChanged);
            txtInitValue.TextChanged += new System.EventHandler(txtInitValue_TextChanged);
            // The initial-value box reacts both to each text change and, separately, to losing
            // focus.
            txtInitValue.LostFocus += new System.EventHandler(txtInitValue_LostFocus);

            btnClearSecs1Log.Click += new System.EventHandler(btnClearSecs1Log_Click);
            btnClearSecs2Log.Click += new System.EventHandler(btnClearSecs2Log_Click);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Appends one element per child of pNodeHeader to pDoc.DocumentElement, so the document
        /// must already have a root element. pDoc is passed by ref but is never replaced.
        /// </summary>
        private void CreateTransaction(ref XmlDocument pDoc, TreeNode pNodeHeader)
        {
            try
            {
                foreach (TreeNode node in pNodeHeader.Nodes)
                {
                    // Each header (message) of the transaction becomes one element, in the form
                    // LoadLibrary reads. Its ItemName becomes the element name, so it must be a
                    // valid XML name.
                    XmlNode nTransaction = pDoc.CreateNode(XmlNodeType.Element, ((MessageNode)node).ItemName, "");
                    // The data element collects the header fields in a fixed order: description,
                    // direction, stream, function, Reply_Expected, Multi_Block.
                    XmlNode nTransactionHeader = pDoc.CreateNode(XmlNodeType.Element, "data", "");
                    XmlNode nNode = null;

                    //Header
                    nNode = pDoc.CreateNode(XmlNodeType.Element, "description", "");
                    nNode.InnerText = ((MessageNode)node).Description;
                    nTransactionHeader.AppendChild(nNode);

                    nNode = pDoc.CreateNode(XmlNodeType.Element, "direction", "");
                    nNode.InnerText = ((MessageNode)node).Direction.ToString();
                    nTransactionHeader.AppendChild(nNode);

                    nNode = pDoc.CreateNode(XmlNodeType.Element, "stream", "");
                    nNode.InnerText = ((MessageNode)node).Stream;
                    nTransactionHeader.AppendChild(nNode);

                    nNode = pDoc.CreateNode(XmlNodeType.Element, "function", "");
                    nNode.InnerText = ((MessageNode)node).Function;
                    nTransactionHeader.AppendChild(nNode);

                    nNode = pDoc.CreateNode(XmlNodeType.Element, "Reply_Expected", "");
                    // Reply_Expected and Multi_Block are always written as "false", whatever the
                    // node holds.
                    nNode.InnerText = "false";
                    nTransactionHeader.AppendChild(nNode);

                    nNode = pDoc.CreateNode(XmlNodeType.Element, "Multi_Block", "");
                    nNode.InnerText = "false";
                    nTransactionHeader.AppendChild(nNode);

                    nTransaction.AppendChild(nTransactionHeader);

                    //DataItem
                    XmlNode nDataItem = pDoc.CreateNode(XmlNodeType.Element, "structure", "");
                    // Data items are written beneath the message element, after its data
                    // element.
                    CreateDataItem(ref pDoc, ref nDataItem, node);
                    nTransaction.AppendChild(nDataItem);

                    // A reply that several transactions share is loaded under each of them, so a
                    // reply already written the same way is written only once.
                    bool tWritten = false;
                    // Only even-function (reply) messages are compared against what is already
                    // written; odd ones are always appended. Convert.ToInt16 throws if Function is
                    // not numeric.
                    if (Convert.ToInt16(((MessageNode)node).Function) % 2 == 0)
                    {
                        foreach (XmlNode tWrittenNode in pDoc.DocumentElement.ChildNodes)
                        {
                            // The comparison uses the whole OuterXml, so the name, header and
                            // every data item must match exactly. A reply that differs in any
                            // value is written again.
                            if (tWrittenNode.OuterXml == nTransaction.OuterXml) tWritten = true;
                        }
                    }

                    if (!tWritten) pDoc.DocumentElement.AppendChild(nTransaction);
                }
            }
            catch (Exception e1)
            {
                // Any failure, such as an invalid element name or a non-numeric function, is
                // passed on to the caller.
                throw e1;
            }
        }

        /// <summary>
        /// Writes each child of pNode as one element under pParent and recurses into lists, so
        /// nested lists become nested elements.
        /// </summary>
        private void CreateDataItem(ref XmlDocument pDoc, ref XmlNode pParent, TreeNode pNode)
        {
            try
            {
                XmlNode nNode = null;
                XmlAttribute nAttribute = null;

                foreach (TreeNode node in pNode.Nodes)
                {
                    // List, ASCII and Binary get fixed element names. Any other item type uses its
                    // ItemType string directly as the element name, so that string must be a valid
                    // XML name.
                    switch (((MessageNode)node).ItemType)
                    {
                        case MessageNode.ITEM_TYPE_LIST:
                            nNode = pDoc.CreateNode(XmlNodeType.Element, "List", "");
                            break;
                        case MessageNode.ITEM_TYPE_ASCII:
                            nNode = pDoc.CreateNode(XmlNodeType.Element, "ASCII", "");
                            break;
                        case MessageNode.ITEM_TYPE_BINARY:
                            nNode = pDoc.CreateNode(XmlNodeType.Element, "Binary", "");
                            break;
                        default:
                            nNode = pDoc.CreateNode(XmlNodeType.Element, ((MessageNode)node).ItemType, "");
                            break;
                    }

                    // Every item element carries the same four attributes: name, fixed, length and
                    // description.
                    nAttribute = pDoc.CreateAttribute("name");
                    nAttribute.Value = ((MessageNode)node).ItemName;
                    nNode.Attributes.Append(nAttribute);

                    nAttribute = pDoc.CreateAttribute("fixed");
                    // LoadDataItem keeps the value and length of a fixed item only. A non-list
                    // item's value goes in the element text.
                    nAttribute.Value = ((MessageNode)node).Fixed ? "YES" : "NO";
                    nNode.Attributes.Append(nAttribute);

                    nAttribute = pDoc.CreateAttribute("length");
                    // Length is written as stored, so a list's Length is only as current as the
                    // paste handlers and other editing have left it.
                    nAttribute.Value = ((MessageNode)node).Length.ToString();
                    nNode.Attributes.Append(nAttribute);

                    nAttribute = pDoc.CreateAttribute("description");
                    nAttribute.Value = ((MessageNode)node).Description;
                    nNode.Attributes.Append(nAttribute);

                    // A list's children are built into nNode before nNode itself is attached. A
                    // list gets no text of its own.
                    if (((MessageNode)node).ItemType == MessageNode.ITEM_TYPE_LIST)
                    {
                        CreateDataItem(ref pDoc, ref nNode, node);
                    }
                    else
                    {
                        nNode.InnerText = ((MessageNode)node).Value;
                    }

                    // Each element is appended after its own subtree is complete, so the XML keeps
                    // the same child order as the tree.
                    pParent.AppendChild(nNode);
                }
            }
            catch (Exception e1)
            {
                throw e1;
            }
        }

        //Double Buffering On Controls
        private void DoubleBufferedOnControls(Control pParent)
        {
            // Double buffering is set on each child control, not on pParent itself.
            foreach (Control childControl in pParent.Controls)
            {
                // DoubleBuffered is a protected property of Control, so it is set through
                // reflection with the NonPublic and SetProperty flags.
                typeof(Control).InvokeMember("DoubleBuffered", System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, childControl, new object[] { true });
                // While the loop runs, pParent has at least one control, so this recursion reaches
                // every nested control. A child with no controls ends its branch with an empty
                // loop.
                if (childControl.Controls != null && pParent.Controls.Count > 0)
                    DoubleBufferedOnControls(childControl);
            }
        }
        #endregion
    }
}
