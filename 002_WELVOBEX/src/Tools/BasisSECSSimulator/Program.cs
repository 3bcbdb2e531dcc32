/*
 * Starts the simulator: enables visual styles, creates the main form, stores it in
 * BeanFactory.MainForm and runs the message loop on that same form.
 */
using System;
using System.Windows.Forms;
using WELVOBEX.Tools.BasisSECSSimulator.Forms;

namespace WELVOBEX.Tools.BasisSECSSimulator
{
    static class Program
    {
        /// <summary>
        /// Entry point of the simulator.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            BeanFactory.MainForm = new FrmMain();
            Application.Run(BeanFactory.MainForm);
        }
    }
}
