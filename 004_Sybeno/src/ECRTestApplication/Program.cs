/*
 * Runs the WinForms message loop on an STA thread with MainECRWindow as the main window until that
 * window closes.
 */
using System;
using System.Windows.Forms;

namespace ECRTestApplication
{
    static class Program
    {
        /// <summary>
        /// Punkt wejścia głównego dla aplikacji.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainECRWindow());
        }
    }
}
