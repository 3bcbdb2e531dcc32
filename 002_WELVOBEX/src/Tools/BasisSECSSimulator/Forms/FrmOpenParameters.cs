/*
 * Edits the connection settings held in the static Info: the constructor copies Info into two
 * drop-down lists and three text boxes, and OK writes them back. Only index 0 of each list in Info
 * is shown or written, so each list holds a single entry after OK. A port that does not parse
 * leaves the dialog open with Info untouched, and Cancel closes it without writing anything.
 * Because Info is static, settings carry over between openings for the life of the process.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELVOBEX.Tools.BasisSECSSimulator.Forms
{
    /// <summary>
    /// Connection parameters dialog. OK stores the choices in the static Info that FrmMain and the
    /// communicator read.
    /// </summary>
    public class FrmOpenParameters : Form
    {
        /// <summary>
        /// Holds only the enums that the combo boxes list and FrmInfo stores.
        /// </summary>
        public class Config
        {
            public enum ePosition { EHOST, EQP }
            public enum eConnectionType { HSMS_Active, HSMS_Passive }
        }

        public class IPItem
        {
            public string IP;

            public IPItem(string pIP)
            {
                IP = pIP;
            }
        }

        public class PortItem
        {
            public int Port;

            public PortItem(int pPort)
            {
                Port = pPort;
            }
        }

        /// <summary>
        /// Defaults are host position, active mode, loopback for both addresses and port 5000; each
        /// array starts with one entry, which the constructor reads at index 0.
        /// </summary>
        public class FrmInfo
        {
            public Config.ePosition Position = Config.ePosition.EHOST;
            public Config.eConnectionType ConnectionType = Config.eConnectionType.HSMS_Active;
            public IPItem[] LocalIPList = new IPItem[] { new IPItem("127.0.0.1") };
            public IPItem[] RemoteIPList = new IPItem[] { new IPItem("127.0.0.1") };
            public PortItem[] PortList = new PortItem[] { new PortItem(5000) };
        }

        /// <summary>
        /// Parameters of the next connection: the dialog's defaults until it is confirmed.
        /// </summary>
        public static FrmInfo Info = new FrmInfo();

        private ComboBox cboPosition = new ComboBox();
        private ComboBox cboConnectionType = new ComboBox();
        private TextBox txtLocalIP = new TextBox();
        private TextBox txtRemoteIP = new TextBox();
        private TextBox txtPort = new TextBox();

        public FrmOpenParameters()
        {
            Text = "Parameters";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(300, 205);

            cboPosition.DropDownStyle = ComboBoxStyle.DropDownList;
            // The combos hold the enum values themselves, so assigning SelectedItem from Info
            // finds the matching entry and OK can cast the selection straight back.
            cboPosition.Items.AddRange(new object[] { Config.ePosition.EHOST, Config.ePosition.EQP });
            cboPosition.SelectedItem = Info.Position;
            cboConnectionType.DropDownStyle = ComboBoxStyle.DropDownList;
            cboConnectionType.Items.AddRange(new object[] { Config.eConnectionType.HSMS_Active, Config.eConnectionType.HSMS_Passive });
            cboConnectionType.SelectedItem = Info.ConnectionType;
            txtLocalIP.Text = Info.LocalIPList[0].IP;
            txtRemoteIP.Text = Info.RemoteIPList[0].IP;
            txtPort.Text = Info.PortList[0].Port.ToString();

            // Row i puts its label at y = 15 + 30i and its input 3 pixels higher at 12 + 30i, so
            // the fifth row (Port) lands at 135 and 132, above the buttons at 168.
            string[] labels = { "Position", "Connection type", "Local IP", "Remote IP", "Port" };
            Control[] inputs = { cboPosition, cboConnectionType, txtLocalIP, txtRemoteIP, txtPort };
            for (int i = 0; i < labels.Length; i++)
            {
                Label tLabel = new Label();
                tLabel.Text = labels[i];
                tLabel.Location = new Point(12, 15 + i * 30);
                tLabel.AutoSize = true;
                Controls.Add(tLabel);
                inputs[i].Location = new Point(130, 12 + i * 30);
                inputs[i].Width = 155;
                Controls.Add(inputs[i]);
            }

            // OK has no DialogResult of its own, so the form stays open until btnOK_Click sets
            // one; Cancel closes through its DialogResult, and Enter and Esc reach these buttons
            // through AcceptButton and CancelButton.
            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.Location = new Point(129, 168);
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(210, 168);
            btnOK.Click += new EventHandler(btnOK_Click);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int port;
            // The port is checked first, so a failed parse returns before any field of Info
            // changes; any Int32 text passes, and the IP texts are stored as typed, trimmed.
            if (!int.TryParse(txtPort.Text.Trim(), out port))
            {
                MessageBox.Show(this, "Port must be a number.", "Parameters", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // DropDownList style stops the user from clearing the selection made in the
            // constructor, so both items are enum values to unbox.
            Info.Position = (Config.ePosition)cboPosition.SelectedItem;
            Info.ConnectionType = (Config.eConnectionType)cboConnectionType.SelectedItem;
            Info.LocalIPList = new IPItem[] { new IPItem(txtLocalIP.Text.Trim()) };
            Info.RemoteIPList = new IPItem[] { new IPItem(txtRemoteIP.Text.Trim()) };
            Info.PortList = new PortItem[] { new PortItem(port) };
            DialogResult = DialogResult.OK;
        }
    }
}
