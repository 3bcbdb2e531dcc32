/*
 * Edits a tree of MessageNode objects made of a top root, transactions, headers and data items,
 * and writes the field values back into the selected node. Selecting a node, by mouse or arrow
 * key, shows one of three panels (transaction, header or data item) and fills it from the node.
 * The handlers validate the input and then change the tree inside BeginUpdate/EndUpdate. Every
 * change sets mIsEdited, which the closing handler checks to offer a save. mIsLoading is raised
 * while the fields are filled so that their TextChanged handlers do not write the values straight
 * back into the node.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using WELVOBEX.Tools.BasisSECSSimulator.Component;

namespace WELVOBEX.Tools.BasisSECSSimulator.Forms
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// SECS1 Log 객체.
        /// </summary>
        private object thisSecs1LogLock = new object();

        /// <summary>
        /// SECS2 Log 객체.
        /// </summary>
        private object thisSecs2LogLock = new object();

        #region " Private Attributes "

        /// <summary>
        /// 현재 편집중인 BSM 파일의 명
        /// </summary>
        private string mBsmFileName = string.Empty;

        /// <summary>
        /// 현재 Loading시에는 캐치 하지 않는 플래그
        /// </summary>
        private bool mIsLoading = false;

        /// <summary>
        /// 현재 편집중인지 캐치하는 플래그
        /// </summary>
        private bool mIsEdited = false;

        /// <summary>
        /// RadioButton 해쉬테이블
        /// </summary>
        private Hashtable mHsTypeButtons = null;

        #endregion

        #region " Private Clipboard Attributes "

        /// <summary>
        /// 잘라내기 클립보드
        /// </summary>
        private MessageNode mCutClipboard = null;
        /// <summary>
        /// Node held by the copy command, next to mCutClipboard; it starts null.
        /// </summary>
        private MessageNode mCopyClipboard = null;

        #endregion

        #region " Controls "

        private System.ComponentModel.IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuLoadLibrary;
        private ToolStripSeparator mnuBar3;
        private ToolStripMenuItem mnuSave;
        private ToolStripMenuItem mnuSaveAs;
        private ToolStripSeparator mnuBar2;
        private ToolStripMenuItem mnuExit;
        private ToolStripMenuItem mnuEdit;
        private ToolStripMenuItem mnuInsertItem;
        private ToolStripMenuItem mnuAddSubItem;
        private ToolStripSeparator mnuBar4;
        private ToolStripMenuItem mnuDeleteItem;
        private ToolStripMenuItem mnuCopyItem;
        private ToolStripMenuItem mnuCutItem;
        private ToolStripMenuItem mnuPastePrevious;
        private ToolStripMenuItem mnuPasteNext;
        private ToolStripMenuItem mnuPasteChild;
        private ToolStripSeparator mnuBar5;
        private ToolStripMenuItem mnuGotoUp;
        private ToolStripMenuItem mnuGotoDown;
        private ToolStripMenuItem mnuHelp;
        private ToolStripMenuItem mnuHelpView;
        private ToolStripMenuItem mnuSetting;
        private ToolStripMenuItem mnuOpenParameters;
        private ToolStripSeparator mnuBar31;
        private ToolStripMenuItem mnuOpenConnection;
        private ToolStripMenuItem mnuCloseConnection;
        private SplitContainer splitContainer;
        private SplitContainer spliterLeft;
        private SplitContainer spliterRight;
        private Button btnChangeTransaction;
        private Button btnAddTransaction;
        private Panel pnlDirection;
        /// <summary>
        /// The three direction buttons act as one choice: the header handlers turn Recv, Send and
        /// any other state into DIR_EQ_TO_HOST, DIR_HOST_TO_EQ and BIDARROW.
        /// </summary>
        private RadioButton rdbDirection_Both;
        private RadioButton rdbDirection_Send;
        private RadioButton rdbDirection_Recv;
        private TextBox txtHeaderName;
        private Label lblMsgName;
        private TextBox txtFunction;
        private Label lblFunction;
        private TextBox txtStream;
        private Label lblStream;
        private TextBox txtItemName;
        private TextBox txtInitValue;
        private Label lblItemName;
        private Label lblValue;
        private Panel panel1;
        /// <summary>
        /// The type buttons are looked up through mHsTypeButtons by a data item's ItemType when
        /// that item is shown.
        /// </summary>
        private RadioButton rdbU8;
        private RadioButton rdbU4;
        private RadioButton rdbU2;
        private RadioButton rdbU1;
        private RadioButton rdbI8;
        private RadioButton rdbI4;
        private RadioButton rdbI2;
        private RadioButton rdbI1;
        private RadioButton rdbBool;
        private RadioButton rdbBinary;
        private RadioButton rdbAscii;
        private RadioButton rdbList;
        private ContextMenuStrip ctmDataItem;
        private ToolStripMenuItem ctmMenuInsertItem;
        private ToolStripMenuItem ctmMenuAddItem;
        private ToolStripSeparator ctmMenuBar1;
        private ToolStripMenuItem ctmMenuDeleteItem;
        private ToolStripMenuItem ctmMenuCopyItem;
        private ToolStripMenuItem ctmMenuCutItem;
        private ToolStripMenuItem ctmMenuPastePrevious;
        private ToolStripMenuItem ctmMenuPasteNext;
        private ToolStripMenuItem ctmMenuPasteChild;
        private ToolStripSeparator ctmMenuBar2;
        private ToolStripMenuItem ctmMenuGotoUp;
        private ToolStripMenuItem ctmMenuGotoDown;
        private ToolStripMenuItem mnuSendMessage;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem ctmMnuSendMessage;
        private ToolStripSeparator toolStripSeparator2;
        private Label label1;
        private TextBox txtTransactionDesc;
        private Button btnChangeHeader;
        private Button btnAddHeader;
        private TextBox txtTransactionName;
        private Label label2;
        /// <summary>
        /// Public, unlike the other controls, so code outside this form can reach the message tree.
        /// </summary>
        public TreeView trvMessages;
        private Panel pnlTransaction;
        private Label label3;
        private Label label4;
        private Panel pnlHeader;
        private Label label5;
        private Label label6;
        private Panel pnlDataItem;
        private Label label7;
        private Label label8;
        private RadioButton rdbF8;
        private RadioButton rdbF4;
        private ToolStripMenuItem mnuState;
        private SplitContainer splitContainer1;
        private Panel panel3;
        private Button btnClearSecs1Log;
        private Label lblSECS1;
        /// <summary>
        /// SECS-I log text; btnClearSecs1Log empties it.
        /// </summary>
        private TextBox txtSECSI;
        private SplitContainer splitContainer2;
        private Panel panel2;
        private Button btnClearSecs2Log;
        private Label label9;
        /// <summary>
        /// SECS-II log text; btnClearSecs2Log empties it.
        /// </summary>
        private TextBox txtSECSII;
        private ImageList imageList2;
        private ImageList imageList1;
        private ToolStripMenuItem mnuAbout;
        private ToolStripSeparator toolStripMenuItem1;

        #endregion

        #region " Event Handler "

        /// <summary>
        /// Stops the shared communication object when the application exits; the null check covers
        /// a run where BeanFactory.SECSCom was never set.
        /// </summary>
        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            if(BeanFactory.SECSCom != null)
            {
                BeanFactory.SECSCom.Stop();
            }
        }

        /// <summary>
        /// Prompts only when mIsEdited is set. Yes saves through mnuSave_Click with null arguments
        /// and lets the form close, No closes without saving, and Cancel sets e.Cancel so the form
        /// stays open.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (mIsEdited)
            {
                DialogResult result = MessageBox.Show(this, "변경된 정보가 있습니다.\r\n현재 상태를 저장 하시겠습니까?", "종료 확인", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                    mnuSave_Click(null, null);
                else if (result == DialogResult.Cancel)
                    e.Cancel = true;
            }
        }

        #endregion

        #region " Control Event Handler "

        private void btnClearSecs1Log_Click(object sender, EventArgs e)
        {
            txtSECSI.Clear();
        }

        private void btnClearSecs2Log_Click(object sender, EventArgs e)
        {
            txtSECSII.Clear();
        }

        /// <summary>
        /// Arrow keys move the tree selection without raising NodeMouseClick, so on key release
        /// this replays that handler for the new selection with a made-up left click, keeping the
        /// panels in step with the keyboard. Other keys are ignored.
        /// </summary>
        private void trvMessages_KeyUp(object sender, KeyEventArgs e)
        {
            if (trvMessages.SelectedNode == null)
                return;

            if (e.KeyCode == Keys.Down ||
                e.KeyCode == Keys.Up ||
                e.KeyCode == Keys.Left ||
                e.KeyCode == Keys.Right)
            {
                trvMessages_NodeMouseClick(null, new TreeNodeMouseClickEventArgs(trvMessages.SelectedNode, MouseButtons.Left, 1, 0, 0));
            }
        }

        /// <summary>
        /// Decides the editing panel from the node's Type: the top root opens the transaction panel
        /// in add mode with empty fields, a transaction opens it in change mode, a header opens the
        /// header panel, and any other type opens the data item panel. Every node is cast to
        /// MessageNode, so the tree must hold only MessageNode instances. EnabledEditMenu runs last
        /// for the clicked node.
        /// </summary>
        private void trvMessages_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Selects the node explicitly, because in a TreeView a click that is not a left click
            // does not change SelectedNode by itself.
            trvMessages.SelectedNode = e.Node;

            if (trvMessages.SelectedNode == null)
                return;

            if (((MessageNode)e.Node).Type == MessageNode.eType.eTopRoot)
            {
                pnlTransaction.Visible = true;
                btnAddTransaction.Enabled = true;
                btnChangeTransaction.Enabled = false;
                pnlHeader.Visible = false;
                pnlDataItem.Visible = false;
                txtTransactionName.Text = string.Empty;
                txtTransactionDesc.Text = string.Empty;
            }
            else if (((MessageNode)e.Node).Type == MessageNode.eType.eTransaction)
            {
                pnlTransaction.Visible = true;
                btnAddTransaction.Enabled = false;
                btnChangeTransaction.Enabled = true;
                pnlHeader.Visible = false;
                pnlDataItem.Visible = false;
                txtTransactionName.Text = ((MessageNode)e.Node).ItemName;
                txtTransactionDesc.Text = ((MessageNode)e.Node).Description;
            }
            else if (((MessageNode)e.Node).Type == MessageNode.eType.eHeader)
            {
                pnlTransaction.Visible = false;
                pnlHeader.Visible = true;
                pnlDataItem.Visible = false;
                txtStream.Text = ((MessageNode)e.Node).Stream;
                txtFunction.Text = ((MessageNode)e.Node).Function;
                txtHeaderName.Text = ((MessageNode)e.Node).ItemName;
                // Recv and Send are seen from the host; any other Direction, BIDARROW included,
                // selects Both.
                if (((MessageNode)e.Node).Direction == MessageNode.DIR_EQ_TO_HOST)
                    rdbDirection_Recv.Checked = true;
                else if (((MessageNode)e.Node).Direction == MessageNode.DIR_HOST_TO_EQ)
                    rdbDirection_Send.Checked = true;
                else
                    rdbDirection_Both.Checked = true;
            }
            else
            {
                pnlTransaction.Visible = false;
                pnlHeader.Visible = false;
                pnlDataItem.Visible = true;

                // While mIsLoading is true, txtInitValue_TextChanged and txtItemName_TextChanged
                // return early. Filling the boxes here therefore does not rewrite the node or set
                // mIsEdited.
                mIsLoading = true;
                // Every ItemType must be a key in mHsTypeButtons: a missing key gives null from the
                // Hashtable, and the Checked assignment then throws.
                ((RadioButton)mHsTypeButtons[((MessageNode)e.Node).ItemType]).Checked = true;
                txtItemName.Text = ((MessageNode)e.Node).ItemName;
                // Every "#text" is removed from Value before display, so a stored "#text5" shows
                // as "5". Value must not be null here.
                txtInitValue.Text = ((MessageNode)e.Node).Value.Replace("#text", "");
                mIsLoading = false;
            }
            EnabledEditMenu(e.Node);
        }

        /// <summary>
        /// Adds a new header as a sibling of the selected node, under its parent, so it expects a
        /// header to be selected; only then is the header panel visible. Stream, Function and alias
        /// must be non-blank after trimming, and all three checks return before BeginUpdate.
        /// </summary>
        private void btnAddHeader_Click(object sender, EventArgs e)
        {
            if (trvMessages.SelectedNode == null)
                return;

            if (txtStream.Text.Trim().Length <= 0)
            {
                MessageBox.Show(this, "Stream 에 Data가 없습니다.", "등록 확인", MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtStream.Focus();
                return;
            }

            if (txtFunction.Text.Trim().Length <= 0)
            {
                MessageBox.Show(this, "Function 에 Data가 없습니다.", "등록 확인", MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtFunction.Focus();
                return;
            }

            if (txtHeaderName.Text.Trim().Length <= 0)
            {
                MessageBox.Show(this, "Header Alias 에 Data가 없습니다.", "등록 확인", MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtHeaderName.Focus();
                return;
            }

            // The parent is the transaction that holds the selected header; a node without a
            // parent would make it null.
            MessageNode parentNode = (MessageNode)trvMessages.SelectedNode.Parent;
            // Names are compared exactly and case-sensitively against the trimmed alias, so "S1F1"
            // and "s1f1" can both exist.
            foreach (TreeNode node in parentNode.Nodes)
            {
                if (((MessageNode)node).ItemName == txtHeaderName.Text.Trim())
                {
                    MessageBox.Show(this, txtHeaderName.Text.Trim() + " 이름이 이미 존재합니다.'", "등록 확인", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtHeaderName.Focus();
                    return;
                }
            }

            // Every return above comes before this call, so a rejected input never leaves the tree
            // with its redraw suspended.
            trvMessages.BeginUpdate();

            MessageNode tNode = new MessageNode();
            tNode.Type = MessageNode.eType.eHeader;
            tNode.ItemName = txtHeaderName.Text.Trim();
            tNode.Stream = txtStream.Text.Trim();
            tNode.Function = txtFunction.Text.Trim();
            tNode.ImageKey = "LineSmall.bmp";
            tNode.SelectedImageKey = tNode.ImageKey;

            string dir = string.Empty;
            // Maps the radio buttons back to the directions read in the click handler: Recv is
            // DIR_EQ_TO_HOST, Send is DIR_HOST_TO_EQ and anything else is BIDARROW.
            if (rdbDirection_Recv.Checked) dir = MessageNode.DIR_EQ_TO_HOST;
            else if (rdbDirection_Send.Checked) dir = MessageNode.DIR_HOST_TO_EQ;
            else dir = MessageNode.BIDARROW;

            tNode.Direction = dir;

            parentNode.Nodes.Add(tNode);
            mIsEdited = true;
            trvMessages.EndUpdate();

            // Runs after the new header is in parentNode.Nodes, so CheckTransaction sees the
            // transaction with its new child.
            CheckTransaction(parentNode);
        }

        /// <summary>
        /// Edits the selected header in place with the same blank checks as the add handler, but
        /// without the duplicate name check.
        /// </summary>
        private void btnChangeHeader_Click(object sender, EventArgs e)
        {
            if (trvMessages.SelectedNode == null)
                return;

            if (txtStream.Text.Trim().Length <= 0)
            {
                MessageBox.Show(this, "Stream 에 Data가 없습니다.", "등록 확인", MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtStream.Focus();
                return;
            }

            if (txtFunction.Text.Trim().Length <= 0)
            {
                MessageBox.Show(this, "Function 에 Data가 없습니다.", "등록 확인", MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtFunction.Focus();
                return;
            }

            if (txtHeaderName.Text.Trim().Length <= 0)
            {
                MessageBox.Show(this, "Header Alias 에 Data가 없습니다.", "등록 확인", MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtHeaderName.Focus();
                return;
            }

            trvMessages.BeginUpdate();

            string dir = string.Empty;
            if (rdbDirection_Recv.Checked) dir = MessageNode.DIR_EQ_TO_HOST;
            else if (rdbDirection_Send.Checked) dir = MessageNode.DIR_HOST_TO_EQ;
            else dir = MessageNode.BIDARROW;



            // Reads the Function already stored on the node, not the text box, because the new
            // value is assigned below. For example, a stored "3" gives 3 % 2 = 1 and copies the
            // direction to the parent transaction even if the box now says "4"; a stored "2"
            // leaves the parent alone. The stored text must parse as Int16.
            if(Convert.ToInt16(((MessageNode) trvMessages.SelectedNode).Function)%2 != 0)
            {
                ((MessageNode)trvMessages.SelectedNode.Parent).Direction = dir;
            }
            ((MessageNode) trvMessages.SelectedNode).ItemName = txtHeaderName.Text.Trim();
            ((MessageNode)trvMessages.SelectedNode).Stream = txtStream.Text.Trim();
            ((MessageNode)trvMessages.SelectedNode).Function = txtFunction.Text.Trim();
            ((MessageNode)trvMessages.SelectedNode).Direction = dir;

            // Called after the header fields are updated, so the transaction is checked with the
            // new values.
            CheckTransaction(trvMessages.SelectedNode.Parent);

            mIsEdited = true;
            trvMessages.EndUpdate();
        }

        /// <summary>
        /// Adds a transaction under the selected node itself, so it expects the top root to be
        /// selected; that is when the add button is enabled. The name must be non-blank and unique
        /// among the root's direct children.
        /// </summary>
        private void btnAddTransaction_Click(object sender, EventArgs e)
        {
            if (trvMessages.SelectedNode == null)
                return;

            if (txtTransactionName.Text.Trim().Length <= 0)
            {
                MessageBox.Show(this, "Header Alias 에 Data가 없습니다.", "등록 확인", MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtTransactionName.Focus();
                return;
            }

            MessageNode parentNode = (MessageNode)trvMessages.SelectedNode;
            foreach (TreeNode node in parentNode.Nodes)
            {
                if (((MessageNode)node).ItemName == txtTransactionName.Text.Trim())
                {
                    MessageBox.Show(this, txtTransactionName.Text.Trim() + " 이름이 이미 존재합니다.'", "등록 확인", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtTransactionName.Focus();
                    return;
                }
            }

            trvMessages.BeginUpdate();

            // A transaction carries the placeholder Stream and Function "0" and BIDARROW; its
            // headers carry the real values once they are edited.
            MessageNode tNode = new MessageNode();
            tNode.Type = MessageNode.eType.eTransaction;
            tNode.ItemName = txtTransactionName.Text.Trim();
            tNode.Stream = "0";
            tNode.Function = "0";
            tNode.Direction = MessageNode.BIDARROW;
            tNode.Description = txtTransactionDesc.Text.Trim();
            tNode.ImageKey = "ConnectOn.bmp";
            tNode.SelectedImageKey = tNode.ImageKey;

          
            
            // The transaction goes into the tree before its two default headers are added to it.
            parentNode.Nodes.Add(tNode);

            // 1. Sent Node Create
            MessageNode tSendNode = new MessageNode();
            // Each new transaction starts with two headers named "Sent" and "Received", with the
            // same placeholder values as the transaction.
            tSendNode.Type = MessageNode.eType.eHeader;
            tSendNode.ItemName = "Sent";
            tSendNode.Stream = "0";
            tSendNode.Function = "0";
            tSendNode.Direction = MessageNode.BIDARROW;
            tSendNode.ImageKey = "LineSmall.bmp";
            tSendNode.SelectedImageKey = tSendNode.ImageKey;
            tNode.Nodes.Add(tSendNode);

            MessageNode tSentNode = new MessageNode();
            tSentNode.Type = MessageNode.eType.eHeader;
            tSentNode.ItemName = "Received";
            tSentNode.Stream = "0";
            tSentNode.Function = "0";
            tSentNode.Direction = MessageNode.BIDARROW;
            tSentNode.ImageKey = "LineSmall.bmp";
            tSentNode.SelectedImageKey = tSentNode.ImageKey;
            tNode.Nodes.Add(tSentNode);

            // Expanded so that the two default headers can be seen and clicked at once.
            tNode.Expand();
            mIsEdited = true;
            trvMessages.EndUpdate();
        }

        /// <summary>
        /// Changes only the name and description of the selected transaction; its headers are left
        /// as they are, and there is no duplicate name check here.
        /// </summary>
        private void btnChangeTransaction_Click(object sender, EventArgs e)
        {
            if (trvMessages.SelectedNode == null)
                return;

            if (txtTransactionName.Text.Trim().Length <= 0)
            {
                MessageBox.Show(this, "Header Alias 에 Data가 없습니다.", "수정 확인", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            trvMessages.BeginUpdate();
            ((MessageNode)trvMessages.SelectedNode).ItemName = txtTransactionName.Text.Trim();
            ((MessageNode)trvMessages.SelectedNode).Description = txtTransactionDesc.Text.Trim();
            mIsEdited = true;
            trvMessages.EndUpdate();
        }

        /// <summary>
        /// Each change to the value box rebuilds the selected data item through ModifyDataItem,
        /// keeping its current ItemType and ItemName. Nodes of any other type are ignored.
        /// </summary>
        private void txtInitValue_TextChanged(object sender, EventArgs e)
        {
            if (mIsLoading)
                return;

            if (trvMessages.SelectedNode == null)
                return;

            if ((((MessageNode)trvMessages.SelectedNode).Type) != MessageNode.eType.eDataItem)
                return;

            MessageNode lSelectedNode = (MessageNode)trvMessages.SelectedNode;
            ModifyDataItem(ref lSelectedNode, lSelectedNode.ItemType, lSelectedNode.ItemName, txtInitValue.Text);
            mIsEdited = true;
        }

        /// <summary>
        /// Unlike the value handler this does not check the node type, so it writes the trimmed
        /// name into any selected node. The data item panel is the usual source of these edits.
        /// </summary>
        private void txtItemName_TextChanged(object sender, EventArgs e)
        {
            if (mIsLoading)
                return;

            if (trvMessages.SelectedNode == null)
                return;

            ((MessageNode)trvMessages.SelectedNode).ItemName = txtItemName.Text.Trim();
            mIsEdited = true;
        }

        /// <summary>
        /// Lets "." through and checks every other key by parsing it as an integer. For example,
        /// '7' parses and is kept, while 'a', '-' or Backspace throw FormatException and are
        /// replaced.
        /// </summary>
        private void NeedNumberInputBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {

                if(e.KeyChar.ToString().Equals("."))
                    return;
                int dataValue = int.Parse(e.KeyChar.ToString());
                
            }
            catch(FormatException fe)
            {
                // The rejected character is replaced with the Escape character, so it is not the
                // character that reaches the box.
                e.KeyChar = Convert.ToChar(Keys.Escape);
            }
        }

        #endregion
    }
}
