using System;
using System.Runtime.InteropServices;
using Sybeno.ECRTestApplication.ECRUtil;

namespace Polskie_GalveZa_Pin_Pad
{
    /// <summary>
    /// Runs one card sale through PosBridge: reads the amount and Tid, initialises the bridge, sells and
    /// records the outcome from the bridge's callback.
    /// </summary>
    static class Program
    {
        // Clears the previous aut.ini and blad.ini.
        static Wczytywanie_Danych_Transakcji wdt = new Wczytywanie_Danych_Transakcji();

        // Kept referenced for as long as the bridge may call it.
        static PBWrapper.FnPayAppTrxEnd trxEnd = Koniec_Transakcji;

        static void Main()
        {
            String[] dane = wdt.Wydaj_Dane_z_pliku();
            if (dane[0] == "Brak_Pliku")
            {
                wdt.Create_File("blad", "Brak pliku konfiguracyjnego");
                return;
            }
            String adres;
            using (IniFile ini = new IniFile("C:\\TaltavioPinPad\\ECRConf.ini"))
            {
                adres = ini.IniReadValue(IniSection.CONFIGURATION, IniConfigurationKey.TERMINAL_IP_ADDRESS);
            }
            UInt32 status = PBWrapper.Initialization("C:\\TaltavioPinPad", adres, dane[1], IntPtr.Zero, 60000, 0, 0);
            if (status != 0)
            {
                wdt.Create_File("blad", "Błąd inicjalizacji PosBridge:" + status);
                return;
            }
            // "12,50PLN" is 1250 grosze.
            UInt32 kwota = UInt32.Parse(dane[0].Replace("PLN", "").Replace(",", ""));
            status = PBWrapper.PayAppSell(Marshal.GetFunctionPointerForDelegate(trxEnd), kwota, 0, "", 0, 0);
            if (status != 0)
            {
                wdt.Create_File("blad", "Błąd sprzedaży:" + status);
            }
            PBWrapper.Close();
        }

        static void Koniec_Transakcji(UInt32 trx_status, IntPtr trx_details_ptr)
        {
            var trx = (PBWrapper.PB_PAYAPP_TRXEND)Marshal.PtrToStructure(trx_details_ptr, typeof(PBWrapper.PB_PAYAPP_TRXEND));
            wdt.Zapisz_Dane(new String[] { trx.tid, trx.authorization_code });
            if (trx_status == 0)
                wdt.Create_File("aut", "OK");
            else
                wdt.Create_File("blad", "Status transakcji:" + trx_status);
        }
    }
}
