/*
 * Styles the message tree and writes timestamped lines to the two SECS log text boxes of the main
 * form. UpdateTreeViewbyDirection walks the transaction nodes under the tree's first root and uses
 * the configured position to mark which transactions and child messages come from the other side.
 * DisplaySECS1Log and DisplaySECS2Log follow one pattern. Called from a thread other than the UI
 * thread, they queue the write through BeginInvoke under a lock kept per log; otherwise they write
 * directly. In both cases a box holding more than 3000 characters is cleared first, and exceptions
 * raised while writing to the box are swallowed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WELVOBEX.Tools.BasisSECSSimulator.Component;

namespace WELVOBEX.Tools.BasisSECSSimulator.Forms
{
    /// <summary>
    /// Class to provide main form controls
    /// </summary>
    public partial class FrmMain : Form
    {
        #region [Logic]
        // One font of each style serves every transaction node, however often the tree is redrawn.
        private static readonly Font mBoldNodeFont = new Font("Microsoft Sans Serif", 9, FontStyle.Bold);
        private static readonly Font mRegularNodeFont = new Font("Microsoft Sans Serif", 9, FontStyle.Regular);

        /// <summary>
        /// Update TreeView by Host or Agent direction
        /// </summary>
        private void UpdateTreeViewbyDirection()
        {
            // Only direct children of the first root node are visited, so the tree must already
            // hold at least one root, or indexing Nodes[0] throws.
            foreach(MessageNode tNode in trvMessages.Nodes[0].Nodes)
            {
                // Nodes of any other type keep their current font, and their children are not
                // visited.
                if (tNode.Type == MessageNode.eType.eTransaction)
                {
                    // Any position other than EQP is treated as the host side. Transactions
                    // whose direction differs from the local side are shown bold, and the local
                    // side's own are shown regular.
                    if (FrmOpenParameters.Info.Position == FrmOpenParameters.Config.ePosition.EQP)
                    {
                        // Example: at position EQP, a transaction with DIR_HOST_TO_EQ is bold and
                        // one with DIR_EQ_TO_HOST is regular; at any other position the result is
                        // reversed.
                        if (tNode.Direction != MessageNode.DIR_EQ_TO_HOST)
                            tNode.NodeFont = mBoldNodeFont;
                        else
                            tNode.NodeFont = mRegularNodeFont;
                    }
                    else
                    {
                        if (tNode.Direction != MessageNode.DIR_HOST_TO_EQ)
                            tNode.NodeFont = mBoldNodeFont;
                        else
                            tNode.NodeFont = mRegularNodeFont;
                    }


                    // Child messages get the same direction rule as colour rather than font: blue
                    // when they differ from the local side's direction, black otherwise.
                    foreach (MessageNode tChild in tNode.Nodes)
                    {
                        if (FrmOpenParameters.Info.Position == FrmOpenParameters.Config.ePosition.EQP)
                        {
                            if (tChild.Direction != MessageNode.DIR_EQ_TO_HOST)
                            {
                                tChild.ForeColor = Color.Blue;
                            }
                            else
                            {
                                tChild.ForeColor = Color.Black;
                            }
                        }
                        else
                        {
                            if (tChild.Direction != MessageNode.DIR_HOST_TO_EQ)
                            {
                                tChild.ForeColor = Color.Blue;
                            }
                            else
                            {
                                tChild.ForeColor = Color.Black;
                            }
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Display SECS I log on txtSECSI control
        /// </summary>
        /// <param name="pLog"></param>
        public void DisplaySECS1Log(string pLog)
        {
            // InvokeRequired is true when the caller is not on the thread that owns the control's
            // handle, such as a communication thread.
            if (txtSECSI.InvokeRequired)
            {
                // The lock only covers building and queueing the delegate; BeginInvoke returns
                // without waiting, so the write itself runs later on the UI thread after the lock
                // is released.
                lock (thisSecs1LogLock)
                {
                    MethodInvoker methodInvokerDelegate = delegate()
                    {
                        try
                        {
                            // The box is emptied only once it passes 3000 characters. For example,
                            // a box holding 3010 characters is cleared and then receives only the
                            // new entry, while a box holding 2990 keeps everything.
                            if (txtSECSI.Text.Length > 3000)
                            {
                                txtSECSI.Text = string.Empty;
                            }
                            // Each entry is the local time, " : ", the message and a CRLF; a null
                            // pLog still produces a line with just the timestamp.
                            txtSECSI.AppendText(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : " + pLog + "\r\n");
                            // The caret is moved to the end before scrolling, so the newest line
                            // stays in view.
                            txtSECSI.SelectionStart = txtSECSI.Text.Length;
                            txtSECSI.ScrollToCaret();
                        }
                        catch (Exception)
                        {

                        }
                    };

                    txtSECSI.BeginInvoke(methodInvokerDelegate);
                }
            }
            else // It's on the same thread, no need for Invoke
            {
                // Runs the same steps directly because the caller is already on the UI thread.
                try
                {
                    if (txtSECSI.Text.Length > 3000)
                    {
                        txtSECSI.Text = string.Empty;
                    }
                    txtSECSI.AppendText(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : " + pLog + "\r\n");
                    txtSECSI.SelectionStart = txtSECSI.Text.Length;
                    txtSECSI.ScrollToCaret();
                }
                catch (Exception)
                {

                }
            }



        }

        /// <summary>
        /// Display SECS II log on txtSECSII control
        /// </summary>
        /// <param name="pLog"></param>
        public void DisplaySECS2Log(string pLog)
        {
            // Works the same way as DisplaySECS1Log, but for txtSECSII and with its own lock, so
            // queueing to one log never waits on the other.
            if (txtSECSII.InvokeRequired)
            {
                lock (thisSecs2LogLock)
                {
                    MethodInvoker methodInvokerDelegate = delegate()
                    {
                        try
                        {
                            if (txtSECSII.Text.Length > 3000)
                            {
                                txtSECSII.Text = string.Empty;
                            }
                            txtSECSII.AppendText(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : " + pLog + "\r\n");
                            txtSECSII.SelectionStart = txtSECSII.Text.Length;
                            txtSECSII.ScrollToCaret();
                        }
                        catch (Exception)
                        {
                            
                        }
                    };

                    txtSECSII.BeginInvoke(methodInvokerDelegate);
                }
            }
            else // It's on the same thread, no need for Invoke
            {
                try
                {
                    if (txtSECSII.Text.Length > 3000)
                    {
                        txtSECSII.Text = string.Empty;
                    }
                    txtSECSII.AppendText(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : " + pLog + "\r\n");
                    txtSECSII.SelectionStart = txtSECSII.Text.Length;
                    txtSECSII.ScrollToCaret();
                }
                catch (Exception)
                {

                }
            }


        }

        /// <summary>
        /// Dispose objects
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The designer's component container is released only on an explicit Dispose
            // (disposing is true), not when called from finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs in every case so that the base Form releases its window handle and child
            // controls.
            base.Dispose(disposing);
        }
        #endregion
    }
}
