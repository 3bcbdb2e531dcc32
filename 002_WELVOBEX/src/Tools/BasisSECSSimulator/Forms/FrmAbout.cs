/*
 * Shows a fixed-size dialog, centred on its parent, with one label filling the form that gives the
 * name and version of the assembly defining this form.
 */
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
            // Read at run time from the assembly's metadata, so the label follows the built
            // assembly.
            AssemblyName name = typeof(FrmAbout).Assembly.GetName();
            Text = "About";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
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
