using System.Reflection;
using System.Windows.Forms;

namespace WELVOBEX.Tools.BasisSECSSimulator.Forms
{
    /// <summary>
    /// About box of the simulator.
    /// </summary>
    public class FrmAbout : Form
    {
        public FrmAbout()
        {
            AssemblyName name = typeof(FrmAbout).Assembly.GetName();
            Text = "About";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            Controls.Add(new Label { Text = name.Name + " " + name.Version, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
        }
    }
}
