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
        public class Config
        {
            public enum ePosition { EHOST, EQP }
            public enum eConnectionType { HSMS_Active, HSMS_Passive }
        }

        public class IPItem
        {
            public string IP;
        }

        public class PortItem
        {
            public int Port;
        }

        public class FrmInfo
        {
            public Config.ePosition Position = Config.ePosition.EHOST;
            public Config.eConnectionType ConnectionType = Config.eConnectionType.HSMS_Active;
            public IPItem[] LocalIPList = new IPItem[0];
            public IPItem[] RemoteIPList = new IPItem[0];
            public PortItem[] PortList = new PortItem[0];
        }

        /// <summary>
        /// Parameters of the next connection; the lists stay empty until the dialog is confirmed.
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
            cboPosition.Items.AddRange(new object[] { Config.ePosition.EHOST, Config.ePosition.EQP });
            cboPosition.SelectedItem = Info.Position;
            cboConnectionType.DropDownStyle = ComboBoxStyle.DropDownList;
            cboConnectionType.Items.AddRange(new object[] { Config.eConnectionType.HSMS_Active, Config.eConnectionType.HSMS_Passive });
            cboConnectionType.SelectedItem = Info.ConnectionType;
            txtLocalIP.Text = Info.LocalIPList.Length > 0 ? Info.LocalIPList[0].IP : "127.0.0.1";
            txtRemoteIP.Text = Info.RemoteIPList.Length > 0 ? Info.RemoteIPList[0].IP : "127.0.0.1";
            txtPort.Text = Info.PortList.Length > 0 ? Info.PortList[0].Port.ToString() : "5000";

            string[] labels = { "Position", "Connection type", "Local IP", "Remote IP", "Port" };
            Control[] inputs = { cboPosition, cboConnectionType, txtLocalIP, txtRemoteIP, txtPort };
            for (int i = 0; i < labels.Length; i++)
            {
                Controls.Add(new Label { Text = labels[i], Location = new Point(12, 15 + i * 30), AutoSize = true });
                inputs[i].Location = new Point(130, 12 + i * 30);
                inputs[i].Width = 155;
                Controls.Add(inputs[i]);
            }

            Button btnOK = new Button { Text = "OK", Location = new Point(129, 168) };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(210, 168) };
            btnOK.Click += new EventHandler(btnOK_Click);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int port;
            if (!int.TryParse(txtPort.Text.Trim(), out port))
            {
                MessageBox.Show(this, "Port must be a number.", "Parameters", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Info.Position = (Config.ePosition)cboPosition.SelectedItem;
            Info.ConnectionType = (Config.eConnectionType)cboConnectionType.SelectedItem;
            Info.LocalIPList = new IPItem[] { new IPItem { IP = txtLocalIP.Text.Trim() } };
            Info.RemoteIPList = new IPItem[] { new IPItem { IP = txtRemoteIP.Text.Trim() } };
            Info.PortList = new PortItem[] { new PortItem { Port = port } };
            DialogResult = DialogResult.OK;
        }
    }
}
