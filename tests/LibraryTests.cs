/*
 * Drives the simulator's main window through its private event handlers and private controls,
 * which it finds by reflection. The tests build, edit, copy, save and reload message libraries,
 * and check what the window refuses. A fresh window is made for each test and set as
 * BeanFactory.MainForm before any handler runs. Select feeds a node click to the window, which
 * loads that node into the edit panel that AddItem and the tests then fill. Dump flattens the tree
 * into indented text so a reloaded library can be compared with the one that was built.
 */
extern alias Simulator;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Simulator::WELVOBEX.Tools.BasisSECSSimulator;
using Simulator::WELVOBEX.Tools.BasisSECSSimulator.Component;
using Simulator::WELVOBEX.Tools.BasisSECSSimulator.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The library jobs of the simulator's main window, run through its own handlers; dialogs and
    /// message boxes are answered by a timer, as a user would.
    /// </summary>
    [Collection("Simulator")]
    public class LibraryTests : IDisposable
    {
        private readonly FrmMain mForm;
        /// <summary>
        /// Holds the captions of the dialogs that Answering clicked, in click order.
        /// </summary>
        private readonly List<string> mAnswered = new List<string>();

        /// <summary>
        /// xUnit builds one instance per test and calls Dispose after it, so every test starts from
        /// the window's default library and an empty mAnswered.
        /// </summary>
        public LibraryTests()
        {
            mForm = new FrmMain();
            BeanFactory.MainForm = mForm;
            mForm.Show();
        }

        public void Dispose()
        {
            mForm.Dispose();
        }

        private object Call(string pName, params object[] pArgs)
        {
            MethodInfo method = typeof(FrmMain).GetMethod(pName, BindingFlags.Instance | BindingFlags.NonPublic);
            // With no arguments the handler gets (null, EventArgs.Empty), the usual click
            // signature; Select passes its own sender and event args instead.
            return method.Invoke(mForm, pArgs.Length > 0 ? pArgs : new object[] { null, EventArgs.Empty });
        }

        private T Control<T>(string pName)
        {
            return (T)typeof(FrmMain).GetField(pName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mForm);
        }

        /// <summary>
        /// The tree's first root node; its children are transactions and their children are message
        /// headers.
        /// </summary>
        private MessageNode Root { get { return (MessageNode)mForm.trvMessages.Nodes[0]; } }

        private void Select(TreeNode pNode)
        {
            // Sends a one-press left click at (0, 0) on the node; the tests rely on this click
            // selecting the node and loading it into the panel.
            Call("trvMessages_NodeMouseClick", null, new TreeNodeMouseClickEventArgs(pNode, MouseButtons.Left, 1, 0, 0));
        }

        /// <summary>
        /// While the action runs, every dialog that opens gets the file name (if it asks for one)
        /// and a click on the button with the given text; their captions are kept.
        /// </summary>
        private void Answering(string pButton, Action pAction, string pFileName = null)
        {
            // The action runs on this thread, and any dialog it opens blocks inside a modal loop.
            // That loop still dispatches this timer's ticks, so the dialog is answered from
            // within. The timer is disposed once the action returns.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    foreach (Form tForm in Application.OpenForms.Cast<Form>().Where(f => f != mForm).ToArray())
                    {
                        Button button = tForm.Controls.OfType<Button>().FirstOrDefault(b => b.Text == pButton);
                        // Forms without the wanted button are skipped, so nested Answering calls
                        // with different button texts each answer only their own dialog.
                        if (button == null) continue;
                        // Only controls of exactly the ComboBox type with an editable DropDown
                        // style take the file name; derived combo types and drop-down lists are
                        // skipped.
                        foreach (ComboBox name in tForm.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown))
                            name.Text = pFileName;
                        mAnswered.Add(tForm.Text);
                        button.PerformClick();
                    }
                };
                timer.Start();
                pAction();
            }
        }

        /// <summary>
        /// Adds a child item under the selected header or list and gives it a type, value and name
        /// through the data item panel.
        /// </summary>
        private MessageNode AddItem(TreeNode pParent, string pTypeButton, string pValue, string pName)
        {
            Select(pParent);
            Call("mnuAddSubItem_Click");
            MessageNode item = (MessageNode)pParent.Nodes[pParent.Nodes.Count - 1];
            // Selecting the new item loads it into the data item panel, so the radio button and
            // text boxes set next edit this item.
            Select(item);
            Control<RadioButton>(pTypeButton).Checked = true;
            Control<TextBox>("txtInitValue").Text = pValue;
            Control<TextBox>("txtItemName").Text = pName;
            return item;
        }

        private static string Dump(TreeNode pNode)
        {
            StringBuilder o = new StringBuilder();
            foreach (TreeNode tChild in pNode.Nodes)
            {
                // Each line is the node's Type, a space and its Text. Child lines come from a
                // recursive Dump, each with two more leading spaces, so a list holding one item
                // gives the list's line followed by an indented item line.
                o.Append(((MessageNode)tChild).Type + " " + tChild.Text + "\n");
                // RemoveEmptyEntries drops the empty piece after the last newline, so no blank
                // indented line is added.
                foreach (string tLine in Dump(tChild).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    o.Append("  " + tLine + "\n");
            }
            return o.ToString();
        }

        [Fact]
        public void ALibraryMadeInTheWindowSavesAndLoadsBackAsTheSameTree()
        {
            // A new transaction whose messages are edited into S2F13 / S2F14.
            Select(Root);
            Control<TextBox>("txtTransactionName").Text = "ConstantRequest";
            Call("btnAddTransaction_Click");
            // The new transaction is expected at index 2, after the two transactions the window
            // starts with; its nodes 0 and 1 are the primary and reply headers edited below.
            MessageNode transaction = (MessageNode)Root.Nodes[2];
            string[][] headers = { new[] { "2", "13", "ConstantRequest" }, new[] { "2", "14", "ConstantData" } };
            for (int i = 0; i < 2; i++)
            {
                Select(transaction.Nodes[i]);
                Control<TextBox>("txtStream").Text = headers[i][0];
                Control<TextBox>("txtFunction").Text = headers[i][1];
                Control<TextBox>("txtHeaderName").Text = headers[i][2];
                Call("btnChangeHeader_Click");
            }

            // Every item type, in nested lists, under the new primary.
            MessageNode list = AddItem(transaction.Nodes[0], "rdbList", string.Empty, "L_ROOT");
            AddItem(list, "rdbAscii", "LOT 1", "LOTID");
            AddItem(list, "rdbBinary", "1|2", "ACK");
            AddItem(list, "rdbBool", "TRUE|FALSE", "FLAGS");
            AddItem(list, "rdbI1", "-1", "I1");
            AddItem(list, "rdbI2", "-2", "I2");
            AddItem(list, "rdbI4", "-4", "I4");
            AddItem(list, "rdbI8", "-8", "I8");
            AddItem(list, "rdbU1", "1", "U1");
            AddItem(list, "rdbU2", "2", "U2");
            AddItem(list, "rdbU4", "4", "U4");
            AddItem(list, "rdbU8", "8", "U8");
            AddItem(list, "rdbF4", "1.5", "F4");
            MessageNode inner = AddItem(list, "rdbList", string.Empty, "L_INNER");
            AddItem(inner, "rdbF8", "2.5", "F8");

            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + FrmMain.BSM_EXT);
            try
            {
                string before = Dump(Root);
                // L[13] counts the twelve scalar items plus L_INNER; F8 sits one level deeper and
                // is not counted.
                Assert.Contains("eDataItem L[13] L_ROOT\n", before);
                // Boolean[2] comes from the two values that '|' separates in 'TRUE|FALSE'.
                Assert.Contains("eDataItem Boolean[2] FLAGS 'TRUE|FALSE'", before);
                Assert.Contains("eDataItem D[1] F8 '2.5'", before);

                // The inner call answers the save dialog with the path, and the outer call then
                // clicks OK on the box that follows.
                Answering("OK", () => Answering("Save", () => Call("mnuSave_Click"), path));
                Assert.True(File.Exists(path));
                Answering("Open", () => Call("mnuLoadLibrary_Click"), path);

                Assert.Equal(Path.GetFileName(path), Root.Text);
                Assert.Equal(before, Dump(Root));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ALibraryWithASharedReplySavesAndLoadsBackAsTheSameTree()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + FrmMain.BSM_EXT);
            string[][] messages = { new[] { "EventReport", "11" }, new[] { "TraceReport", "11" }, new[] { "TraceAck", "12" } };
            // The library XML is written by hand: two S6F11 primaries and one S6F12 reply, each
            // holding a single fixed U1 ACK.
            StringBuilder library = new StringBuilder("<?xml version=\"1.0\"?><root>");
            foreach (string[] tMessage in messages)
                library.Append("<" + tMessage[0] + "><data><stream>6</stream><function>" + tMessage[1] + "</function><direction>Both</direction>"
                    + "<description /></data><structure><U1 name=\"ACK\" fixed=\"YES\" description=\"\" length=\"1\">0</U1></structure></" + tMessage[0] + ">");
            File.WriteAllText(path, library.Append("</root>").ToString());
            try
            {
                Answering("Open", () => Call("mnuLoadLibrary_Click"), path);
                string before = Dump(Root);
                // Both S6F11 transactions are expected to get TraceAck as their reply, so the one
                // reply is shared by two transactions.
                Assert.Equal(2, Root.Nodes.Cast<TreeNode>().Count(t => t.Nodes[1].Text.Contains("TraceAck")));

                // Only an OK box is answered and no file name is given; the reload that follows
                // reads the same path.
                Answering("OK", () => Call("mnuSave_Click"));
                Answering("Open", () => Call("mnuLoadLibrary_Click"), path);
                Assert.Equal(before, Dump(Root));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void EachValueIsCheckedAgainstItsType()
        {
            MessageNode header = (MessageNode)Root.Nodes[0].Nodes[0];
            // U1 holds 0 to 255, so 300 is blanked but keeps its place: '1|300|5' becomes '1||5',
            // and the length stays 3.
            MessageNode u1 = AddItem(header, "rdbU1", "1|300|5", "U1");
            Assert.Equal("1||5", u1.Value);
            Assert.Equal(3, u1.Length);
            // A blanked first value leaves a leading separator, so '300|1' becomes '|1'.
            Assert.Equal("|1", AddItem(header, "rdbU1", "300|1", "U1").Value);

            MessageNode flags = AddItem(header, "rdbBool", "1|0|x|FALSE", "FLAGS");
            // 1 and 0 are expected back as True and False, while x and FALSE come back as TRUE and
            // FALSE.
            Assert.Equal("True|False|TRUE|FALSE", flags.Value);

            MessageNode text = AddItem(header, "rdbAscii", "AB", "TEXT");
            Assert.Equal(2, text.Length);
            // When the item's type changes from ASCII to I2, its old value 'AB' is expected to be
            // cleared.
            Control<RadioButton>("rdbI2").Checked = true;
            Assert.Equal(MessageNode.ITEM_TYPE_INT2, text.ItemType);
            Assert.Equal(string.Empty, text.Value);

            // With nothing selected, a type button changes nothing.
            mForm.trvMessages.SelectedNode = null;
            Control<RadioButton>("rdbI4").Checked = true;
            Assert.Equal(MessageNode.ITEM_TYPE_INT2, text.ItemType);
        }

        [Fact]
        public void AListItemCanBeMadeBinary()
        {
            MessageNode list = AddItem(Root.Nodes[0].Nodes[0], "rdbList", string.Empty, "L");
            // The type buttons also apply to a list item, which then becomes a binary item.
            Control<RadioButton>("rdbBinary").Checked = true;
            Assert.Equal(MessageNode.ITEM_TYPE_BINARY, list.ItemType);
        }

        [Fact]
        public void CopyPasteAndMoveFollowTheEditMenu()
        {
            // The second transaction's primary holds a list with MDLN and SOFTREV, as the name
            // checks below show.
            MessageNode header = (MessageNode)Root.Nodes[1].Nodes[0];
            MessageNode list = (MessageNode)header.Nodes[0];
            MessageNode mdln = (MessageNode)list.Nodes[0];

            Select(mdln);
            Call("mnuCopyItem_Click");
            Select(mdln);
            // With an item on the clipboard and a scalar item selected, pasting next to it is
            // enabled and pasting into it as a child is disabled.
            Assert.True(Control<ToolStripMenuItem>("mnuPasteNext").Enabled);
            Assert.False(Control<ToolStripMenuItem>("mnuPasteChild").Enabled);
            Call("mnuPasteNext_Click");
            Call("mnuPastePrevious_Click");
            // The list starts as [MDLN, SOFTREV]. Paste next gives [MDLN, Copy_of_MDLN, SOFTREV].
            // Paste previous, with MDLN still selected, then puts a second copy in front of MDLN.
            Assert.Equal(new[] { "Copy_of_MDLN", "MDLN", "Copy_of_MDLN", "SOFTREV" }, list.Nodes.Cast<MessageNode>().Select(n => n.ItemName));
            Assert.Equal(4, list.Length);

            Select(list);
            Assert.True(Control<ToolStripMenuItem>("mnuPasteChild").Enabled);
            Call("mnuPasteChild_Click");
            // Pasting as a child names the copy with spaces, where paste next and paste previous
            // used underscores.
            Assert.Equal("Copy of MDLN", ((MessageNode)list.Nodes[4]).ItemName);
            Assert.Equal(5, list.Length);

            Select(list.Nodes[4]);
            Call("mnuCutItem_Click");
            Assert.Equal(4, list.Length);
            // A cut item pasted where it cannot go stays on the clipboard for the next paste.
            Select(Root.Nodes[0]);
            Call("mnuPasteChild_Click");
            Select(list);
            Call("mnuPasteChild_Click");
            // The item pasted here copies the cut 'Copy of MDLN', so its name gains a second
            // prefix.
            Assert.Equal("Copy of Copy of MDLN", ((MessageNode)list.Nodes[4]).ItemName);
            Select(list.Nodes[4]);
            Call("mnuCutItem_Click");

            Select(list.Nodes[3]);
            // The inserted item becomes a fifth item, and the next step deletes it again at index
            // 4.
            Call("mnuInsertItem_Click");
            Assert.Equal(5, list.Length);
            Select(list.Nodes[4]);
            Call("mnuDeleteItem_Click");
            Select(list.Nodes[0]);
            Call("mnuGotoDown_Click");
            Assert.Equal("MDLN", ((MessageNode)list.Nodes[0]).ItemName);
            Assert.Equal("Copy_of_MDLN", ((MessageNode)list.Nodes[1]).ItemName);
        }

        [Fact]
        public void CancelledParametersLeaveTheDefaultsAndTheWindowAsTheyWere()
        {
            // A fresh Info keeps port lists set by other tests from carrying over into this one.
            FrmOpenParameters.Info = new FrmOpenParameters.FrmInfo();
            FrmOpenParameters.PortItem[] ports = FrmOpenParameters.Info.PortList;
            Answering("Cancel", () => Call("mnuOpenParameters_Click"));
            Assert.Equal(new[] { "Parameters" }, mAnswered);
            // Cancel leaves the same PortList array in place, and the state menu keeps its default
            // text.
            Assert.Same(ports, FrmOpenParameters.Info.PortList);
            Assert.Equal("EHOST - 127.0.0.1 - 5000", Control<ToolStripMenuItem>("mnuState").Text);
            Assert.True(mForm.Visible);
        }

        [Fact]
        public void AHeaderWithAnEmptyFieldIsRefused()
        {
            MessageNode transaction = (MessageNode)Root.Nodes[0];
            Select(transaction.Nodes[0]);
            Control<TextBox>("txtStream").Text = " ";
            Answering("OK", () => Call("btnAddHeader_Click"));
            // Exactly one confirmation box is expected, and the transaction keeps just its two
            // headers.
            Assert.Equal(new[] { "등록 확인" }, mAnswered);
            Assert.Equal(2, transaction.Nodes.Count);
        }

        [Theory]
        [InlineData("btnChangeTransaction_Click")]
        [InlineData("btnAddTransaction_Click")]
        public void ClosingAsksToSaveOnlyAnEditedLibrary(string pHandler)
        {
            Select(Root.Nodes[0]);
            Control<TextBox>("txtTransactionName").Text = "Changed";
            Control<TextBox>("txtTransactionDesc").Text = "Changed";
            Call(pHandler);
            // Cancel on the close confirmation keeps the window open; No then closes it without
            // saving.
            Answering("Cancel", () => mForm.Close());
            Assert.Equal(new[] { "종료 확인" }, mAnswered);
            Assert.True(mForm.Visible);

            Answering("No", () => mForm.Close());
            Assert.False(mForm.Visible);
        }
    }
}
