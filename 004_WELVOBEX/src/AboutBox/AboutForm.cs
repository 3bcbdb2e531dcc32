using System.Reflection;
using System.Windows.Forms;

namespace AboutBox
{
    /// <summary>
    /// About box of the driver, shown by the dongle check when no key is found.
    /// </summary>
    internal class AboutForm : Form
    {
        internal AboutForm()
        {
            AssemblyName name = typeof(AboutForm).Assembly.GetName();
            Text = "About";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            Label lblName = new Label();
            lblName.Text = name.Name + " " + name.Version;
            lblName.Dock = DockStyle.Fill;
            lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            Controls.Add(lblName);
        }
    }
}
