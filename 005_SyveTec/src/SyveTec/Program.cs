/*
 * Starts the Windows Forms application with Form1 as its main form, which runs the terminal sale
 * while loading.
 */
using System;
using System.Windows.Forms;

namespace SyveTec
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
            Application.Run(new Form1());
        }
    }
}
