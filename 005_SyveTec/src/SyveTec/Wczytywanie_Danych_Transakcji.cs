/*
 * Manages files in C:\TaltavioPinPad. Construction deletes the previous aut.ini and blad.ini.
 * Create_File writes a timestamped file named after an operation. Wydaj_Dane_z_pliku loads
 * settings from ECRConf.ini into a fixed array and fills in defaults for blank values.
 */
using Sybeno.ECRTestApplication.ECRUtil;
using System;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;

namespace SyveTec
{
    internal class Wczytywanie_Danych_Transakcji
    {
        /// <summary>
        /// Field initializers run before this body, so both paths are already set here. File.Delete
        /// ignores a missing file but throws if the directory itself is absent.
        /// </summary>
        public Wczytywanie_Danych_Transakcji()
        {
            File.Delete(this.sciezka_aut);
            File.Delete(this.sciezka_blad);
        }

        public void Blad()
        {
        }

        public void Create_File(string operacja, string opis)
        {
            string path = string.Format("C:\\TaltavioPinPad\\{0}.ini", operacja);
            // This constructor overwrites any existing file with that name. For operacja "aut" it
            // recreates the aut.ini that the constructor deletes.
            StreamWriter streamWriter = new StreamWriter(path);
            streamWriter.WriteLine("Data:{0}", DateTime.Now);
            streamWriter.WriteLine(opis);
            streamWriter.Flush();
            streamWriter.Close();
        }

        public string[] Wydaj_Dane_z_pliku()
        {
            // Slots are 0 amount, 1 Tid, 2 IP address, 3 port, 4 timeout in ms, 5 always empty,
            // and 6 timeout in seconds.
            string[] array = new string[7];
            string sciezka = "C:\\TaltavioPinPad\\ECRConf.ini";
            if (!File.Exists(sciezka))
            {
                // Only slot 0 is set here and the other six stay null, so callers must check for
                // this marker first.
                array[0] = "Brak_Pliku";
            }
            else
            {
                using (IniFile iniFile = new IniFile(sciezka))
                {
                    array[0] = iniFile.IniReadValue("Transaction", "Amount1");
                    array[1] = iniFile.IniReadValue("Configuration", "Tid");
                    array[2] = iniFile.IniReadValue("Configuration", "TerminalIPAddress");
                    array[3] = iniFile.IniReadValue("Configuration", "Port");
                    // A blank Port becomes "3000". Blank TimeOutMs and TimeOutSec become "2000"
                    // and "240" in the same way.
                    if (array[3].Equals(""))
                    {
                        array[3] = "3000";
                    }
                    array[4] = iniFile.IniReadValue("Configuration", "TimeOutMs");
                    if (array[4].Equals(""))
                    {
                        array[4] = "2000";
                    }
                    array[5] = "";
                    array[6] = iniFile.IniReadValue("Configuration", "TimeOutSec");
                    if (array[6].Equals(""))
                    {
                        array[6] = "240";
                    }
                }
            }
            return array;
        }

        private string sciezka_aut = "C:\\TaltavioPinPad\\aut.ini";

        private string sciezka_blad = "C:\\TaltavioPinPad\\blad.ini";
    }
}
