/*
 * Passes the first command-line argument to Upo.SprawdzStatus and shows a message box when no
 * argument is given or when error text comes back instead of null.
 */
using System.Windows.Forms;
using System.Linq;

namespace landalor
{
    class Program
    {
        static void Main(string[] args)
        {

           

            if (!args.Any())
            {
                MessageBox.Show("Nie podano nazwy pliku w parametrze", "Błąd");
                return;
            }

            var res = Upo.SprawdzStatus(args[0]);

            if (res != null)
            {
               MessageBox.Show(res, "Błąd");
                return;
            }
        }
    }
}
