/*
 * Entry point that takes a file path as its first argument, shows it, runs the status check on it,
 * and shows the returned text as an error only when it is not null, since null means success.
 */
using BeltaVo.Properties;
using System.Linq;
using System.Windows.Forms;
using BeltaVo;
using System.Xml.Xsl;
using RestSharp;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using XadesNetLib.Utils.Certificates;
using Application = System.Windows.Forms.Application;

namespace landalor
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            if (!args.Any())
            {
                MessageBox.Show("Nie podano nazwy pliku w parametrze","Błąd");
                return;
            }
            MessageBox.Show(args[0]);
            var result = Upo.SprawdzStatus(args[0]);
            if (result != null) MessageBox.Show(result,"Błąd"); 
            
            
        }
    }
    
}
