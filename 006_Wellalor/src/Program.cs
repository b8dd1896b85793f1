/*
 * Checks that at least two command-line paths were given and all exist, then hands them to
 * Xsd.Waliduj and shows any returned message as an error.
 */
using System.IO;
using System.Windows.Forms;

namespace Wellalor
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                MessageBox.Show("Nieprawidłowa ilośc parametrów", "Błąd");
                return;
            }
            for (var i = 0; i < args.Length; i++)
            {
                var plik = args[i];
                // The first missing file ends the run, so Xsd.Waliduj is never called.
                if (!File.Exists(plik))
                {
                    MessageBox.Show("Plik " + plik + " nie istnieje");
                    return;
                }
            }
            var komunikat = Xsd.Waliduj(args);
            if (komunikat != null)
                MessageBox.Show(komunikat, "Błąd");
        }
    }
}
