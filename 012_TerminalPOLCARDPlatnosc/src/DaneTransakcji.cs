using System;
using System.IO;

namespace Terminal_POLCARD_Platnosc
{
    /// <summary>
    /// Writes the result files of a payment into C:\TaltavioPinPad, as the other pin-pad programs do.
    /// </summary>
    class DaneTransakcji
    {
        string sciezka_aut = "C:\\TaltavioPinPad\\aut.ini";
        string sciezka_blad = "C:\\TaltavioPinPad\\blad.ini";
        string sciezka_danych = "C:\\TaltavioPinPad\\DaneTransakcji.txt";
        string sciezka_startu = "C:\\TaltavioPinPad\\start.ini";

        /// <summary>
        /// Removes the results of a previous payment.
        /// </summary>
        public void Delete()
        {
            File.Delete(sciezka_aut);
            File.Delete(sciezka_blad);
            File.Delete(sciezka_danych);
        }

        /// <summary>
        /// Marks that a payment has started.
        /// </summary>
        public void PlikStartu()
        {
            Zapisz(sciezka_startu, "Start transakcji");
        }

        public void Błąd(string opis)
        {
            Zapisz(sciezka_blad, opis);
        }

        public void Autoryzacja(string opis)
        {
            Zapisz(sciezka_aut, opis);
        }

        /// <summary>
        /// dane[0] is the TID, dane[1] the authorisation code.
        /// </summary>
        public void ZapiszDane(string[] dane)
        {
            using (StreamWriter sw = new StreamWriter(sciezka_danych))
            {
                sw.WriteLine("TID:{0}", dane[0]);
                sw.WriteLine("Kod Autoryzujący:{0}", dane[1]);
            }
        }

        void Zapisz(string sciezka, string opis)
        {
            using (StreamWriter sw = new StreamWriter(sciezka))
            {
                sw.WriteLine("Data:{0}", DateTime.Now);
                sw.WriteLine(opis);
            }
        }
    }
}
