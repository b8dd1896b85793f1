/*
 * Manages a handful of files in a fixed directory. Construction deletes aut.ini and blad.ini, and
 * Create_File can later write a file of either name from its operacja argument. Wydaj_Dane_z_pliku
 * reads an amount and a TID from ECRConf.ini, and Zapisz_Dane writes a TID and a code to a text
 * file. Each method that touches the disk catches and discards all exceptions, so a failure shows
 * only as a missing file or empty values.
 */
using Sybeno.ECRTestApplication.ECRUtil;
using System;
using System.Windows.Forms;
using System.IO;

namespace Polskie_GalveZa_Pin_Pad
{
    class Wczytywanie_Danych_Transakcji
    {
        String sciezka_aut = "C:\\TaltavioPinPad\\aut.ini";
        String sciezka_blad = "C:\\TaltavioPinPad\\blad.ini";

        /// <summary>
        /// After construction, an aut.ini or blad.ini that exists was written later, for example by
        /// Create_File("aut", ...). A failed delete is ignored.
        /// </summary>
        public Wczytywanie_Danych_Transakcji()
        {
            try
            {
                if (File.Exists(sciezka_aut))
                {
                    File.Delete(sciezka_aut);
                }
                if (File.Exists(sciezka_blad))
                {
                    File.Delete(sciezka_blad);
                }
            }
            catch
            {
            }
        }

        public void Blad()
        {
        }

        public void Create_File(String operacja, String opis)
        {
            try
            {
                // The file name is operacja plus ".ini". StreamWriter(path) truncates an existing
                // file, so each call replaces it.
                using (StreamWriter sw = new StreamWriter(String.Format("C:\\TaltavioPinPad\\{0}.ini", operacja)))
                {
                    // DateTime.Today carries a midnight time, so this line shows the date,
                    // 00:00:00, then the current date and time, in the culture's format.
                    sw.WriteLine("Data:{0} {1}", DateTime.Today, DateTime.Now);
                    sw.WriteLine(opis);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch
            {

            }
        }

        public String[] Wydaj_Dane_z_pliku()
        {
            // When ECRConf.ini is missing, dane[0] is the marker "Brak_Pliku" and dane[1] stays
            // null. If reading throws, whatever was set before the throw is returned.
            String[] dane = new String[2];

            try
            {
                String sciezka = "C:\\TaltavioPinPad\\ECRConf.ini";
                if (!File.Exists(sciezka))
                {
                    dane[0] = "Brak_Pliku";
                }
                else
                {
                    using (IniFile ini = new IniFile(sciezka))
                    {
                        dane[0] = ini.IniReadValue(IniSection.TRANSACTION, IniTransactionKey.AMOUNT_1);
                        dane[1] = ini.IniReadValue(IniSection.CONFIGURATION, IniConfigurationKey.TID);
                    }
                }
            }
            catch
            {
            }


            return dane;
        }

        public void Zapisz_Dane(String[] dane)
        {
            try
            {
                // dane needs at least two elements. A shorter array throws after the file is
                // created and truncated; the writer's Dispose flushes the TID line already
                // written, and the catch hides the error.
                using (StreamWriter sw = new StreamWriter(@"C:\TaltavioPinPad\DaneTransakcji.txt"))
                {
                    sw.WriteLine("TID:{0}", dane[0]);
                    sw.WriteLine("Kod Autoryzujący:{0}", dane[1]);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch
            {
            }
        }


    }
}
