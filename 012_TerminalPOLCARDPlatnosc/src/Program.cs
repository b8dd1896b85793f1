/*
 * Runs the WinForms message loop on an STA thread with la_kod_aut as the main window until that
 * window closes.
 */
using System;
using System.Windows.Forms;

namespace Terminal_POLCARD_Platnosc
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
            Application.Run(new la_kod_aut());
        }
    }
}
