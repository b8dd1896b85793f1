/*
 * Checks the command-line arguments, then hands all of them to Xslt.Przeksztalc and shows any
 * returned error text in a message box.
 */
using System.IO;
using System.Windows.Forms;

namespace Drarano
{
    internal class Program
    {
        private static void Main(string[] args)
        {
          

            // Fewer than three arguments ends the run after a message.
            if (args.Length < 3 )
            {
                MessageBox.Show( "Nieprawidłowa ilośc parametrów", "Błąd");
                return;
            }

            // Index 0 is never checked and index 3 may be missing; any other missing path ends the
            // run.
            for (int i = 1; i < args.Length; i++)
            {
                var path = args[i];
                if (! File.Exists(path) && i!=3)
                {
                    MessageBox.Show("Plik "+path+" nie istnieje");
                    return;
                }
            }
            
            var error = Xslt.Przeksztalc(args);
            // A null result means the transform ran or its error was written to a file.
            if (error != null)
            {
                MessageBox.Show(error, "Błąd");
            }
        }
    }
}
