/*
 * Edits a tree of message nodes in trvMessages and opens or closes the SECS connection through the
 * form's menus and type controls. Copy and cut store a clone in mCopyClipboard or mCutClipboard;
 * each handler clears the other one, so at most one of them holds a node. Paste adds a fresh clone
 * of whichever is set. List items keep Length equal to their child count when children are added,
 * pasted or removed. Tree edits set mIsEdited. The connection handlers enable and disable the
 * parameter, open and close menus so that they match the communicator's state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using WELVOBEX.Tools.BasisSECSSimulator.Processor;
using WELVOBEX.Tools.BasisSECSSimulator.Component;

namespace WELVOBEX.Tools.BasisSECSSimulator.Forms
{
    public partial class FrmMain : Form
    {
        //=======================================================================
        //	CALLBACK EVENTS SECTION
        //=======================================================================
        #region CALLBACK EVENTS SECTION
        
        #region Handle_TypeButtons_ValueChanged
        private void txtInitValue_LostFocus(object sender, EventArgs e)
        {
            // While mIsLoading is set, losing focus makes no change to the node.
            if (mIsLoading)                                     return;
            if (trvMessages.SelectedNode == null)               return;
            if (((MessageNode)trvMessages.SelectedNode).Type != MessageNode.eType.eDataItem) return;

            MessageNode tNode = (MessageNode)trvMessages.SelectedNode;

            // The node is passed by ref with its current type and name and the typed text. The box
            // is then refilled from tNode.Value, so it shows the value the node holds after the
            // call rather than the raw text.
            ModifyDataItem(ref tNode, tNode.ItemType, tNode.ItemName, txtInitValue.Text);
            txtInitValue.Text = tNode.Value;

            tNode = null;
        }

        /// <summary>
        /// A radio change raises this event twice, once for the button losing its check and once
        /// for the one gaining it. Only the newly checked button goes on to change the selected
        /// data item's type.
        /// </summary>
        private void TypeButtons_CheckedChanged(object sender, EventArgs e)
        {
            if (mIsLoading)                                     return;
            if (trvMessages.SelectedNode == null)               return;
            // This filters out the button that was just unchecked.
            if (((RadioButton)sender).Checked == false)         return;
            if (((MessageNode)trvMessages.SelectedNode).Type != MessageNode.eType.eDataItem) return;
            // Picking List for an item that is already a list leaves the item and its children as
            // they are.
            if (((MessageNode)trvMessages.SelectedNode).ItemType == MessageNode.ITEM_TYPE_LIST
                && ((RadioButton)sender).Text == "List")        return;

            MessageNode oNode = null;
            try
            {
                oNode = (MessageNode)trvMessages.SelectedNode;

                // Each type button is the value of its item type in mHsTypeButtons, so the button
                // and ModifyDataItem use one name for each type.
                string tItemType = null;
                // If no entry holds the sender, tItemType stays null and is passed on as is.
                foreach (DictionaryEntry tEntry in mHsTypeButtons)
                {
                    if (tEntry.Value == sender) tItemType = (string)tEntry.Key;
                }
                // This return is inside the try, so it also skips the text box refresh at the end.
                if (oNode.ItemType == tItemType)                    return;
                ModifyDataItem(ref oNode, tItemType, oNode.ItemName, oNode.Value);
                mIsEdited = true;
            }
            catch (Exception ex)
            {
                // The radio group is reset to the type the node still has. Every radio button
                // beside the sender is unchecked, then the node's own button is checked. Those
                // changes raise this handler again, but the unchecked buttons stop at the Checked
                // test and the re-checked one stops at the same-type test.
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (oNode != null)
                {
                    foreach (Control tCtl in ((RadioButton)sender).Parent.Controls)
                    {
                        if (tCtl.GetType() == typeof(RadioButton))
                        {
                            ((RadioButton)tCtl).Checked = false;
                        }
                    }
                    ((RadioButton)mHsTypeButtons[oNode.ItemType]).Checked = true;
                }
            }

            oNode = null;
            // ModifyDataItem may have changed the node's Value, so the box is reloaded from it.
            txtInitValue.Text = ((MessageNode)trvMessages.SelectedNode).Value;
        }
        #endregion

        #region mnuAddSubItem_Click
        /// <summary>
        /// Only a header or a list data item can take a sub item. The new child is a binary item of
        /// length 1 with " - " as its value, added as the last child.
        /// </summary>
        private void mnuAddSubItem_Click(object sender, EventArgs e)
        {
            if (trvMessages.SelectedNode == null)               return;
            if (((MessageNode)trvMessages.SelectedNode).Type != MessageNode.eType.eDataItem
                && ((MessageNode)trvMessages.SelectedNode).Type != MessageNode.eType.eHeader)
                                                                return;
            if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eDataItem 
                && ((MessageNode)trvMessages.SelectedNode).ItemType != MessageNode.ITEM_TYPE_LIST)
                                                                return;

            // BeginUpdate holds back redrawing until EndUpdate, after the node and Length have
            // both changed.
            trvMessages.BeginUpdate();

            MessageNode tNode = new MessageNode();
            tNode.ItemType = MessageNode.ITEM_TYPE_BINARY;
            tNode.ItemName = "Child Item";
            tNode.Length = 1;
            tNode.Value = " - ";
            tNode.ImageKey = "Binary";
            tNode.SelectedImageKey = tNode.ImageKey;
            ((MessageNode)trvMessages.SelectedNode).Nodes.Add(tNode);

            // Only a list counts its children in Length, so a list with Length 3 becomes 4. A
            // header's Length is left alone.
            if (((MessageNode)trvMessages.SelectedNode).ItemType == MessageNode.ITEM_TYPE_LIST)
            {
                ((MessageNode)trvMessages.SelectedNode).Length += 1;
            }

            mIsEdited = true;
            trvMessages.EndUpdate();
        }
        #endregion

        #region mnuCopyItem_Click
        /// <summary>
        /// The clone is taken now, so edits to the selected node made after copying don't reach
        /// what is pasted. The cut clipboard is cleared so that paste uses this copy.
        /// </summary>
        private void mnuCopyItem_Click(object sender, EventArgs e)
        {
            if (trvMessages.SelectedNode == null) return;

            mCutClipboard = null;
            mCopyClipboard = (MessageNode)((MessageNode)trvMessages.SelectedNode).Clone();
        }
        #endregion

        #region mnuCutItem_Click
        /// <summary>
        /// The clone is stored first, then the node is removed through the delete handler. That way
        /// the parent list's Length and the next selection are updated the same way as for a
        /// delete.
        /// </summary>
        private void mnuCutItem_Click(object sender, EventArgs e)
        {
            if (trvMessages.SelectedNode == null) return;

            mCopyClipboard = null;
            mCutClipboard = (MessageNode)((MessageNode)trvMessages.SelectedNode).Clone();

            mnuDeleteItem_Click(null, null);
        }
        #endregion

        #region mnuDeleteItem_Click
        /// <summary>
        /// This removes the selected node, keeps a parent list's Length in step, and moves the
        /// selection to a neighbour.
        /// </summary>
        private void mnuDeleteItem_Click(object sender, EventArgs e)
        {
            if (trvMessages.SelectedNode == null) return;

            try
            {
                trvMessages.BeginUpdate();

                try
                {
                    // A failure while lowering the parent's count is ignored, and the removal
                    // still goes ahead.
                    if (trvMessages.SelectedNode.Parent != null && ((MessageNode)trvMessages.SelectedNode.Parent).ItemType == MessageNode.ITEM_TYPE_LIST)
                    {
                        ((MessageNode)trvMessages.SelectedNode.Parent).Length -= 1;
                    }
                }
                catch (Exception) { }

                TreeNode tNode = null;
                // The neighbour is picked before Remove, while the sibling links still exist. For
                // example, removing the middle of three children selects the first one, and
                // removing an only child selects its parent.
                if (trvMessages.SelectedNode.PrevNode != null)                                  tNode = trvMessages.SelectedNode.PrevNode;
                else if (trvMessages.SelectedNode.NextNode != null)                             tNode = trvMessages.SelectedNode.NextNode;
                else                                                                            tNode = trvMessages.SelectedNode.Parent;
                trvMessages.SelectedNode.Remove();
                if (tNode != null)
                {
                    trvMessages.SelectedNode = tNode;

                    // A transaction or header that gains the selection has its transaction checked
                    // again: the node itself for a transaction, or the header's parent for a
                    // header.
                    if (((MessageNode)tNode).Type == MessageNode.eType.eTransaction)            CheckTransaction(tNode);
                    else if (((MessageNode)tNode).Type == MessageNode.eType.eHeader)            CheckTransaction(tNode.Parent);
                }

                mIsEdited = true;
                trvMessages.EndUpdate();
            }
            catch (Exception) { }
        }
        #endregion

        #region mnuExit_Click
        private void mnuExit_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        #region mnuGotoDown_Click
        /// <summary>
        /// This moves the node one place down among its siblings. A root node, or the last child
        /// (for example index 3 when the count is 4), stays where it is.
        /// </summary>
        private void mnuGotoDown_Click(object sender, EventArgs e)
        {
            try
            {
                if (trvMessages.SelectedNode != null)
                {
                    if (trvMessages.SelectedNode.Parent == null)                            return;
                    if (trvMessages.SelectedNode.Index >= trvMessages.SelectedNode.Parent.Nodes.Count - 1) return;

                    trvMessages.BeginUpdate();

                    int tIndex = trvMessages.SelectedNode.Index;
                    // The node is moved as a clone, so the selection is set to the clone and not
                    // the removed original.
                    MessageNode tNode = (MessageNode)((MessageNode)trvMessages.SelectedNode).Clone();
                    TreeNode aNode = trvMessages.SelectedNode.Parent;
                    trvMessages.SelectedNode.Remove();
                    // After Remove, the later siblings shift up by one. Given [A,B,C], moving A
                    // leaves [B,C], and inserting at index 1 gives [B,A,C].
                    aNode.Nodes.Insert(tIndex + 1, tNode);
                    trvMessages.SelectedNode = tNode;
                    if (tNode.Type == MessageNode.eType.eTransaction)                       CheckTransaction(tNode);
                    mIsEdited = true;

                    trvMessages.EndUpdate();
                }
            }
            catch (Exception) { }
            // This runs after the normal path and after a caught exception.
            trvMessages.EndUpdate();
        }
        #endregion

        #region mnuGotoUp_Click
        /// <summary>
        /// This moves the node one place up. Index 0 and root nodes stay where they are.
        /// </summary>
        private void mnuGotoUp_Click(object sender, EventArgs e)
        {
            try
            {
                if (trvMessages.SelectedNode != null)
                {
                    if (trvMessages.SelectedNode.Parent == null)                            return;
                    if (trvMessages.SelectedNode.Index == 0)                                return;

                    trvMessages.BeginUpdate();

                    int tIndex = trvMessages.SelectedNode.Index;
                    MessageNode tNode = (MessageNode)((MessageNode)trvMessages.SelectedNode).Clone();
                    TreeNode aNode = trvMessages.SelectedNode.Parent;
                    trvMessages.SelectedNode.Remove();
                    // Given [A,B,C], moving C (index 2) leaves [A,B], and inserting at index 1
                    // gives [A,C,B].
                    aNode.Nodes.Insert(tIndex - 1, tNode);
                    trvMessages.SelectedNode = tNode;
                    if (tNode.Type == MessageNode.eType.eTransaction)                       CheckTransaction(tNode);
                    mIsEdited = true;
                }
            }
            catch (Exception) { }
            trvMessages.EndUpdate();
        }
        #endregion

        #region mnuInsertItem_Click
        /// <summary>
        /// This adds a new binary item to the selected item's parent, as its last child rather than
        /// beside the selection. It is refused when the parent is the top root or a transaction.
        /// </summary>
        private void mnuInsertItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (trvMessages.SelectedNode == null)                                       return;
                if (((MessageNode)trvMessages.SelectedNode.Parent).Type == MessageNode.eType.eTopRoot || ((MessageNode)trvMessages.SelectedNode.Parent).Type == MessageNode.eType.eTransaction)
                                                                                            return;

                trvMessages.BeginUpdate();

                MessageNode tNode = new MessageNode();
                tNode.ItemType = MessageNode.ITEM_TYPE_BINARY;
                tNode.ItemName = "Child Item";
                tNode.Length = 1;
                tNode.Value = " - ";
                tNode.ImageKey = "Binary";
                tNode.SelectedImageKey = tNode.ImageKey;
                ((MessageNode)trvMessages.SelectedNode.Parent).Nodes.Add(tNode);

                // The new item went into the selected item's parent, whose Length counts it.
                if (((MessageNode)trvMessages.SelectedNode.Parent).ItemType == MessageNode.ITEM_TYPE_LIST)
                {
                    ((MessageNode)trvMessages.SelectedNode.Parent).Length = trvMessages.SelectedNode.Parent.Nodes.Count;
                }
                trvMessages.SelectedNode = tNode;
                // The tree's click handler runs for the new node as if it had been clicked once
                // with the left button.
                trvMessages_NodeMouseClick(null, new TreeNodeMouseClickEventArgs(trvMessages.SelectedNode, MouseButtons.Left, 1, 0, 0));
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // These also run after an error is shown. The early returns above skip them.
            mIsEdited = true;
            trvMessages.EndUpdate();
        }
        #endregion

        #region mnuHelpView_Click
        private void mnuHelpView_Click(object sender, EventArgs e)
        {
            try
            {
                // The help file is looked for in the executable's folder, and a failure to open it
                // is ignored.
                System.Diagnostics.Process.Start(Application.StartupPath + @"\WELVOBEX.Tools.BasisSECSSimulator.chm");
            }
            catch (Exception) { }
        }
        #endregion

        #region mnuAbout_Click
        private void mnuAbout_Click(object sender, EventArgs e)
        {
            using (FrmAbout tForm = new FrmAbout())
            {
                tForm.ShowDialog(this);
            }
        }
        #endregion

        #region mnuLoadLibrary_Click
        private void mnuLoadLibrary_Click(object sender, EventArgs e)
        {
            LoadLibrary(false);
        }
        #endregion

        #region mnuOpenParameters_Click
        /// <summary>
        /// The dialog's result isn't checked. The tree and the status text are rebuilt from
        /// FrmOpenParameters.Info however the dialog was closed.
        /// </summary>
        private void mnuOpenParameters_Click(object sender, EventArgs e)
        {
            using (FrmOpenParameters tDialog = new FrmOpenParameters())
            {
                tDialog.ShowDialog(this);
            }
            UpdateTreeViewbyDirection();

            // The status shows position, IP and port, taking the first entry of each list. EQP
            // uses the local IP list and any other position uses the remote one.
            if (FrmOpenParameters.Info.Position == FrmOpenParameters.Config.ePosition.EQP)
            {
                mnuState.Text = FrmOpenParameters.Info.Position + " - " + FrmOpenParameters.Info.LocalIPList[0].IP + " - " + FrmOpenParameters.Info.PortList[0].Port;
            }
            else
            {
                mnuState.Text = FrmOpenParameters.Info.Position + " - " + FrmOpenParameters.Info.RemoteIPList[0].IP + " - " + FrmOpenParameters.Info.PortList[0].Port;
            }
        }
        #endregion

        #region mnuOpenConnection_Click
        private void mnuOpenConnection_Click(object sender, EventArgs e)
        {
            // HSMS_Active needs a remote IP and a port, and any other type needs a local IP and a
            // port. If one is missing, the parameter dialog opens and no connection is attempted.
            // The user must choose open again afterwards.
            if (FrmOpenParameters.Info.ConnectionType == FrmOpenParameters.Config.eConnectionType.HSMS_Active)
            {
                if (FrmOpenParameters.Info.RemoteIPList.Length <= 0 || FrmOpenParameters.Info.PortList.Length <= 0)
                {
					mnuOpenParameters_Click(null, null);
					return;
				}
            }
            else
            {
                if (FrmOpenParameters.Info.LocalIPList.Length <= 0 || FrmOpenParameters.Info.PortList.Length <= 0)
                {
					mnuOpenParameters_Click(null, null);
					return;
				}
            }

            // The communicator is created on the first open and kept in BeanFactory.SECSCom. Later
            // opens reuse it.
            if (BeanFactory.SECSCom == null)
            {
                BeanFactory.SECSCom = new Comunicator();
            }

            try
            {
                BeanFactory.SECSCom.Start();

                DisplaySECS2Log("Success open connection.");

                // While connected, the parameters can't be changed and only close is offered.
                mnuOpenParameters.Enabled = false;
                mnuOpenConnection.Enabled = false;
                mnuCloseConnection.Enabled = true;
                mnuState.Image = imageList1.Images["State_Connected.ico"];
            }
            catch (Exception ex)
            {
                DisplaySECS2Log("Failed to open connection.");
                DisplaySECS2Log("Reason: " + ex.Message);
			}
        }
		#endregion

        #region mnuCloseConnection_Click
        private void mnuCloseConnection_Click(object sender, EventArgs e)
        {
            try
            {
                // Menus are reset to the disconnected state even when no communicator was ever
                // created.
                if (BeanFactory.SECSCom != null)
                {
                    BeanFactory.SECSCom.Stop();
                }

                mnuOpenParameters.Enabled = true;
                mnuOpenConnection.Enabled = true;
                mnuCloseConnection.Enabled = false;
                mnuState.Image = imageList1.Images["State_Disconnected.ico"];
            }
            catch (Exception ex)
            {
                DisplaySECS2Log("Failed to close connection.");
                DisplaySECS2Log("Reason: " + ex.Message);
            }
        }
        #endregion

        #region mnuPasteChild_Click
        /// <summary>
        /// The selected node's type decides whether the clipboard is pasted: a top root, a header
        /// or a data item takes the clone as its last child, and any other type takes nothing. Each
        /// paste clones the clipboard again, so pasting a copy of X twice gives two nodes named
        /// "Copy of X", not "Copy of Copy of X". A cut item is pasted as "Copy of" its name too.
        /// </summary>
        private void mnuPasteChild_Click(object sender, EventArgs e)
        {
            if (trvMessages.SelectedNode == null) return;
            if (mCopyClipboard == null && mCutClipboard == null) return;

            trvMessages.BeginUpdate();

            MessageNode oNode = null;
            if (mCutClipboard != null)
            {
                if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eTopRoot)
                {
                    oNode = (MessageNode)mCutClipboard.Clone();
                    oNode.ItemName = "Copy of " + oNode.ItemName;
                    trvMessages.SelectedNode.Nodes.Add(oNode);
                    trvMessages.SelectedNode = oNode;
                }
                else if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eHeader)
                {
                    oNode = (MessageNode)mCutClipboard.Clone();
                    oNode.ItemName = "Copy of " + oNode.ItemName;
                    trvMessages.SelectedNode.Nodes.Add(oNode);
                    trvMessages.SelectedNode = oNode;
                }
                else if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eDataItem)
                {
                    oNode = (MessageNode)mCutClipboard.Clone();
                    oNode.ItemName = "Copy of " + oNode.ItemName;
                    trvMessages.SelectedNode.Nodes.Add(oNode);
                    // The pasted item is a child of the selected list, whose Length counts it.
                    if (((MessageNode)trvMessages.SelectedNode).ItemType == MessageNode.ITEM_TYPE_LIST)
                    {
                        ((MessageNode)trvMessages.SelectedNode).Length = ((MessageNode)trvMessages.SelectedNode).Nodes.Count;
                    }
                    trvMessages.SelectedNode = oNode;
                }
                // The cut clipboard is cleared after one paste; it stays when the selected type
                // took nothing. A copy can be pasted again and again.
                if (oNode != null) mCutClipboard = null;
            }
            else if (mCopyClipboard != null)
            {
                if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eTopRoot)
                {
                    oNode = (MessageNode)mCopyClipboard.Clone();
                    oNode.ItemName = "Copy of " + oNode.ItemName;
                    trvMessages.SelectedNode.Nodes.Add(oNode);
                    trvMessages.SelectedNode = oNode;
                }
                else if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eHeader)
                {
                    oNode = (MessageNode)mCopyClipboard.Clone();
                    oNode.ItemName = "Copy of " + oNode.ItemName;
                    trvMessages.SelectedNode.Nodes.Add(oNode);
                    trvMessages.SelectedNode = oNode;
                }
                else if (((MessageNode)trvMessages.SelectedNode).Type == MessageNode.eType.eDataItem)
                {
                    oNode = (MessageNode)mCopyClipboard.Clone();
                    oNode.ItemName = "Copy of " + oNode.ItemName;
                    trvMessages.SelectedNode.Nodes.Add(oNode);
                    // The pasted item is a child of the selected list, whose Length counts it.
                    if (((MessageNode)trvMessages.SelectedNode).ItemType == MessageNode.ITEM_TYPE_LIST)
                    {
                        ((MessageNode)trvMessages.SelectedNode).Length = ((MessageNode)trvMessages.SelectedNode).Nodes.Count;
                    }
                    trvMessages.SelectedNode = oNode;
                }
            }
            // The selection is now the pasted node, or the original node when nothing was pasted.
            trvMessages.SelectedNode.Expand();

            // The tree is marked edited even when the selected type took nothing.
            mIsEdited = true;
            trvMessages.EndUpdate();
        }
        #endregion
        #endregion
    }
}
