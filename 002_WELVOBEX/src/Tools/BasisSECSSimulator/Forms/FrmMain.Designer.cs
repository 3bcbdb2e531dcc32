using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELVOBEX.Tools.BasisSECSSimulator.Forms
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Extension of a message library file.
        /// </summary>
        public const string BSM_EXT = ".bsm";

        public FrmMain()
        {
            InitializeComponent();
            CreateEvent();
            LoadLibrary(true);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            menuStrip1 = new MenuStrip();
            mnuFile = new ToolStripMenuItem("&File");
            mnuLoadLibrary = new ToolStripMenuItem("&Load Library...");
            mnuBar3 = new ToolStripSeparator();
            mnuSave = new ToolStripMenuItem("&Save");
            mnuSaveAs = new ToolStripMenuItem("Save &As...");
            mnuBar2 = new ToolStripSeparator();
            mnuExit = new ToolStripMenuItem("E&xit");
            mnuEdit = new ToolStripMenuItem("&Edit");
            mnuInsertItem = new ToolStripMenuItem("&Insert Item");
            mnuAddSubItem = new ToolStripMenuItem("&Add Sub Item");
            mnuBar4 = new ToolStripSeparator();
            mnuDeleteItem = new ToolStripMenuItem("&Delete");
            mnuCopyItem = new ToolStripMenuItem("&Copy");
            mnuCutItem = new ToolStripMenuItem("Cu&t");
            mnuPastePrevious = new ToolStripMenuItem("Paste &Before");
            mnuPasteNext = new ToolStripMenuItem("Paste A&fter");
            mnuPasteChild = new ToolStripMenuItem("Paste as C&hild");
            mnuBar5 = new ToolStripSeparator();
            mnuGotoUp = new ToolStripMenuItem("Move &Up");
            mnuGotoDown = new ToolStripMenuItem("Move Do&wn");
            toolStripSeparator1 = new ToolStripSeparator();
            mnuSendMessage = new ToolStripMenuItem("Send &Message");
            mnuSetting = new ToolStripMenuItem("&Setting");
            mnuOpenParameters = new ToolStripMenuItem("&Parameters...");
            mnuBar31 = new ToolStripSeparator();
            mnuOpenConnection = new ToolStripMenuItem("&Open Connection");
            mnuCloseConnection = new ToolStripMenuItem("&Close Connection");
            mnuHelp = new ToolStripMenuItem("&Help");
            mnuHelpView = new ToolStripMenuItem("&Help");
            toolStripMenuItem1 = new ToolStripSeparator();
            mnuAbout = new ToolStripMenuItem("&About");
            mnuState = new ToolStripMenuItem("Disconnected");
            ctmDataItem = new ContextMenuStrip(components);
            ctmMenuInsertItem = new ToolStripMenuItem("Insert Item");
            ctmMenuAddItem = new ToolStripMenuItem("Add Sub Item");
            ctmMenuBar1 = new ToolStripSeparator();
            ctmMenuDeleteItem = new ToolStripMenuItem("Delete");
            ctmMenuCopyItem = new ToolStripMenuItem("Copy");
            ctmMenuCutItem = new ToolStripMenuItem("Cut");
            ctmMenuPastePrevious = new ToolStripMenuItem("Paste Before");
            ctmMenuPasteNext = new ToolStripMenuItem("Paste After");
            ctmMenuPasteChild = new ToolStripMenuItem("Paste as Child");
            ctmMenuBar2 = new ToolStripSeparator();
            ctmMenuGotoUp = new ToolStripMenuItem("Move Up");
            ctmMenuGotoDown = new ToolStripMenuItem("Move Down");
            toolStripSeparator2 = new ToolStripSeparator();
            ctmMnuSendMessage = new ToolStripMenuItem("Send Message");
            imageList1 = new ImageList(components);
            imageList2 = new ImageList(components);
            splitContainer = new SplitContainer();
            spliterLeft = new SplitContainer();
            spliterRight = new SplitContainer();
            splitContainer1 = new SplitContainer();
            splitContainer2 = new SplitContainer();
            trvMessages = new TreeView();
            pnlTransaction = new Panel();
            label3 = new Label();
            label4 = new Label();
            label2 = new Label();
            txtTransactionName = new TextBox();
            label1 = new Label();
            txtTransactionDesc = new TextBox();
            btnAddTransaction = new Button();
            btnChangeTransaction = new Button();
            pnlHeader = new Panel();
            label5 = new Label();
            lblStream = new Label();
            txtStream = new TextBox();
            lblFunction = new Label();
            txtFunction = new TextBox();
            lblMsgName = new Label();
            txtHeaderName = new TextBox();
            label6 = new Label();
            pnlDirection = new Panel();
            rdbDirection_Send = new RadioButton();
            rdbDirection_Recv = new RadioButton();
            rdbDirection_Both = new RadioButton();
            btnAddHeader = new Button();
            btnChangeHeader = new Button();
            pnlDataItem = new Panel();
            label7 = new Label();
            lblItemName = new Label();
            txtItemName = new TextBox();
            lblValue = new Label();
            txtInitValue = new TextBox();
            label8 = new Label();
            panel1 = new Panel();
            rdbList = new RadioButton();
            rdbAscii = new RadioButton();
            rdbBinary = new RadioButton();
            rdbBool = new RadioButton();
            rdbI1 = new RadioButton();
            rdbI2 = new RadioButton();
            rdbI4 = new RadioButton();
            rdbI8 = new RadioButton();
            rdbU1 = new RadioButton();
            rdbU2 = new RadioButton();
            rdbU4 = new RadioButton();
            rdbU8 = new RadioButton();
            rdbF4 = new RadioButton();
            rdbF8 = new RadioButton();
            panel3 = new Panel();
            lblSECS1 = new Label();
            btnClearSecs1Log = new Button();
            txtSECSI = new TextBox();
            panel2 = new Panel();
            label9 = new Label();
            btnClearSecs2Log = new Button();
            txtSECSII = new TextBox();

            SuspendLayout();

            // menuStrip1
            mnuFile.DropDownItems.AddRange(new ToolStripItem[] { mnuLoadLibrary, mnuBar3, mnuSave, mnuSaveAs, mnuBar2, mnuExit });
            mnuEdit.DropDownItems.AddRange(new ToolStripItem[] { mnuInsertItem, mnuAddSubItem, mnuBar4, mnuDeleteItem, mnuCopyItem, mnuCutItem,
                mnuPastePrevious, mnuPasteNext, mnuPasteChild, mnuBar5, mnuGotoUp, mnuGotoDown, toolStripSeparator1, mnuSendMessage });
            mnuSetting.DropDownItems.AddRange(new ToolStripItem[] { mnuOpenParameters, mnuBar31, mnuOpenConnection, mnuCloseConnection });
            mnuHelp.DropDownItems.AddRange(new ToolStripItem[] { mnuHelpView, toolStripMenuItem1, mnuAbout });
            mnuSave.ShortcutKeys = Keys.Control | Keys.S;
            mnuCloseConnection.Enabled = false;
            // The Edit items and their context-menu twins stay off until a node is chosen and
            // EnabledEditMenu sets them.
            foreach (ToolStripItem tItem in mnuEdit.DropDownItems)
                tItem.Enabled = false;
            mnuState.Alignment = ToolStripItemAlignment.Right;
            menuStrip1.Items.AddRange(new ToolStripItem[] { mnuFile, mnuEdit, mnuSetting, mnuHelp, mnuState });
            menuStrip1.Name = "menuStrip1";

            // ctmDataItem
            ctmDataItem.Items.AddRange(new ToolStripItem[] { ctmMenuInsertItem, ctmMenuAddItem, ctmMenuBar1, ctmMenuDeleteItem, ctmMenuCopyItem,
                ctmMenuCutItem, ctmMenuPastePrevious, ctmMenuPasteNext, ctmMenuPasteChild, ctmMenuBar2, ctmMenuGotoUp, ctmMenuGotoDown,
                toolStripSeparator2, ctmMnuSendMessage });
            foreach (ToolStripItem tItem in ctmDataItem.Items)
                tItem.Enabled = false;

            // splitContainer: library on the left, logs on the right
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.Panel1.Controls.Add(spliterLeft);
            splitContainer.Panel2.Controls.Add(spliterRight);

            // spliterLeft: tree above, editing panels below
            spliterLeft.Dock = DockStyle.Fill;
            spliterLeft.Orientation = Orientation.Horizontal;
            spliterLeft.Panel1.Controls.Add(trvMessages);
            spliterLeft.Panel2.Controls.AddRange(new Control[] { pnlTransaction, pnlHeader, pnlDataItem });

            trvMessages.Dock = DockStyle.Fill;
            trvMessages.HideSelection = false;
            trvMessages.ImageList = imageList2;
            trvMessages.Name = "trvMessages";

            // pnlTransaction
            Title(label3, "Transaction");
            Place(label2, "Name", 10, 35);
            Place(txtTransactionName, null, 100, 32, 250);
            Place(label1, "Description", 10, 63);
            Place(txtTransactionDesc, null, 100, 60, 250);
            Place(label4, "Select the library to add a transaction, or a transaction to change it.", 10, 93, 420);
            Place(btnAddTransaction, "Add", 100, 120);
            Place(btnChangeTransaction, "Change", 185, 120);
            Fill(pnlTransaction, label3, label2, txtTransactionName, label1, txtTransactionDesc, label4, btnAddTransaction, btnChangeTransaction);

            // pnlHeader
            Title(label5, "Header");
            Place(lblStream, "Stream", 10, 35);
            Place(txtStream, null, 100, 32, 60);
            Place(lblFunction, "Function", 180, 35, 65);
            Place(txtFunction, null, 250, 32, 60);
            Place(lblMsgName, "Alias", 10, 63);
            Place(txtHeaderName, null, 100, 60, 210);
            Place(label6, "Direction", 10, 93);
            Place(rdbDirection_Send, "Send", 0, 0);
            Place(rdbDirection_Recv, "Recv", 70, 0);
            Place(rdbDirection_Both, "Both", 140, 0);
            rdbDirection_Both.Checked = true;
            pnlDirection.Controls.AddRange(new Control[] { rdbDirection_Send, rdbDirection_Recv, rdbDirection_Both });
            pnlDirection.SetBounds(100, 88, 220, 26);
            Place(btnAddHeader, "Add", 100, 122);
            Place(btnChangeHeader, "Change", 185, 122);
            Fill(pnlHeader, label5, lblStream, txtStream, lblFunction, txtFunction, lblMsgName, txtHeaderName, label6, pnlDirection, btnAddHeader, btnChangeHeader);

            // pnlDataItem
            Title(label7, "Data Item");
            Place(lblItemName, "Name", 10, 35);
            Place(txtItemName, null, 100, 32, 250);
            Place(lblValue, "Value", 10, 63);
            Place(txtInitValue, null, 100, 60, 250);
            Place(label8, "Type", 10, 93);
            RadioButton[] types = { rdbList, rdbAscii, rdbBinary, rdbBool, rdbI1, rdbI2, rdbI4, rdbI8, rdbU1, rdbU2, rdbU4, rdbU8, rdbF4, rdbF8 };
            string[] captions = { "List", "ASCII", "Binary", "Boolean", "I1", "I2", "I4", "I8", "U1", "U2", "U4", "U8", "F4", "F8" };
            for (int i = 0; i < types.Length; i++)
                Place(types[i], captions[i], (i % 4) * 75, (i / 4) * 24);
            panel1.Controls.AddRange(types);
            panel1.SetBounds(100, 88, 310, 100);
            Fill(pnlDataItem, label7, lblItemName, txtItemName, lblValue, txtInitValue, label8, panel1);

            // spliterRight: SECS-I log above, SECS-II log below
            spliterRight.Dock = DockStyle.Fill;
            spliterRight.Orientation = Orientation.Horizontal;
            spliterRight.Panel1.Controls.Add(splitContainer1);
            spliterRight.Panel2.Controls.Add(splitContainer2);
            LogPane(splitContainer1, panel3, lblSECS1, "SECS-I Log", btnClearSecs1Log, txtSECSI);
            LogPane(splitContainer2, panel2, label9, "SECS-II Log", btnClearSecs2Log, txtSECSII);

            // FrmMain
            ClientSize = new Size(1100, 720);
            Controls.Add(splitContainer);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Name = "FrmMain";
            Text = "Basis SECS Simulator";
            StartPosition = FormStartPosition.CenterScreen;
            FormClosing += new FormClosingEventHandler(frmMain_FormClosing);
            ResumeLayout(false);
            PerformLayout();
            // The splitters are placed once the containers have their docked sizes.
            splitContainer.SplitterDistance = 460;
            spliterLeft.SplitterDistance = 420;
            spliterRight.SplitterDistance = 340;
            splitContainer1.SplitterDistance = 28;
            splitContainer2.SplitterDistance = 28;
        }

        private static void Title(Label pLabel, string pText)
        {
            pLabel.Text = pText;
            pLabel.Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
            pLabel.SetBounds(10, 8, 300, 18);
        }

        private static void Place(Control pControl, string pText, int pX, int pY)
        {
            Place(pControl, pText, pX, pY, 0);
        }

        private static void Place(Control pControl, string pText, int pX, int pY, int pWidth)
        {
            if (pText != null)
                pControl.Text = pText;
            pControl.Location = new Point(pX, pY);
            if (pWidth > 0)
                pControl.Width = pWidth;
            else if (pControl is RadioButton)
                pControl.Size = new Size(70, 22);
            else if (pControl is Label)
                pControl.Size = new Size(85, 20);
        }

        private static void Fill(Panel pPanel, params Control[] pControls)
        {
            pPanel.Dock = DockStyle.Fill;
            pPanel.Visible = false;
            pPanel.Controls.AddRange(pControls);
        }

        private static void LogPane(SplitContainer pSplit, Panel pBar, Label pLabel, string pTitle, Button pClear, TextBox pLog)
        {
            pSplit.Dock = DockStyle.Fill;
            pSplit.Orientation = Orientation.Horizontal;
            pSplit.FixedPanel = FixedPanel.Panel1;
            pSplit.IsSplitterFixed = true;
            pLabel.Text = pTitle;
            pLabel.SetBounds(5, 7, 150, 18);
            pClear.Text = "Clear";
            pClear.SetBounds(160, 2, 70, 24);
            pBar.Dock = DockStyle.Fill;
            pBar.Controls.AddRange(new Control[] { pLabel, pClear });
            pLog.Multiline = true;
            pLog.ReadOnly = true;
            pLog.ScrollBars = ScrollBars.Both;
            pLog.WordWrap = false;
            pLog.Dock = DockStyle.Fill;
            pLog.Font = new Font(FontFamily.GenericMonospace, 9);
            pSplit.Panel1.Controls.Add(pBar);
            pSplit.Panel2.Controls.Add(pLog);
        }
    }
}
