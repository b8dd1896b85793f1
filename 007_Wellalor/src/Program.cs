/*
 * Checks for at least two arguments and that the first names an existing file, then hands all
 * arguments to Xsd.Waliduj, showing a message box on each failure.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace Wellalor
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Count() < 2)
            {
                MessageBox.Show("Nieprawidłowa ilośc parametrów", "Błąd");
                return;
            }

            string jpk = args[0];
            if (!File.Exists(jpk))
            {
                MessageBox.Show($"Plik {jpk} nie istnieje");
                return;
            }
            string error = Xsd.Waliduj(args);
            // A null result means no error, so the program ends without showing anything.
            if (error != null)
            {
                MessageBox.Show(error, "Błąd");
            }
        }
    }
}
