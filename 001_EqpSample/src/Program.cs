using System;
using System.Windows.Forms;

namespace Eqp_Sample
{
    static class Program
    {
        /// <summary>
        /// Entry point of the equipment sample.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
        }
    }
}
