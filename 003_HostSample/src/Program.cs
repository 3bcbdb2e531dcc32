/*
 * Starts the application: enables visual styles and runs FrmMain on an STA thread until its
 * message loop ends.
 */
using System;
using System.Windows.Forms;

namespace Host_Sample
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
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
