/*
 * Reads the transaction and connection settings from a fixed ini file path into a nine-slot string
 * array. The indexes are: 0 is the amount label, 1 Amount1, 2 the terminal IP, 3 Amount2, 4
 * Amount3, 5 the port, and 6 to 8 the version, version date and response type. If the file is
 * missing, only slot 0 is set, to "Brak_Pliku", and the other slots stay null. An exception during
 * reading is stored in StatusOstOperacji, and the array is returned with the slots read before the
 * failure.
 */
using Sybeno.ECRTestApplication.ECRUtil;
using System;
using System.IO;
using System.Windows.Forms;

namespace Terminal_POLCARD_Platnosc
{
    class Wczytywanie_Danych_Transakcji
    {
        public string StatusOstOperacji = "";
        public string[] Wydaj_Dane_z_pliku()
        {
            string[] a = new string[9];
            try
            {
                StatusOstOperacji = "";
                if (!File.Exists("c:\\TaltavioPinPad\\ECRConf.ini"))
                {
                    a[0] = "Brak_Pliku";
                }
                else
                {
                    // The IniFile reader is disposed when the block ends, including when a read
                    // throws.
                    using (var f = new IniFile("c:\\TaltavioPinPad\\ECRConf.ini"))
                    {
                        a[0] = f.IniReadValue(IniSection.TRANSACTION, IniTransactionKey.AMOUNT_1_LABEL);
                        a[1] = f.IniReadValue(IniSection.TRANSACTION, IniTransactionKey.AMOUNT_1);
                        a[3] = f.IniReadValue(IniSection.TRANSACTION, IniTransactionKey.AMOUNT_2);
                        a[4] = f.IniReadValue(IniSection.TRANSACTION, IniTransactionKey.AMOUNT_3);
                        a[2] = f.IniReadValue(IniSection.CONFIGURATION, IniConfigurationKey.TERMINAL_IP_ADDRESS);
                        a[5] = f.IniReadValue(IniSection.TRANSACTION, IniTransactionKey.Port);
                        a[6] = f.IniReadValue(IniSection.TRANSACTION, IniTransactionKey.LAB_tlv_wersja);
                        a[7] = f.IniReadValue(IniSection.TRANSACTION, IniTransactionKey.LAB_tlv_datawersji);
                        a[8] = f.IniReadValue(IniSection.TRANSACTION, IniTransactionKey.LAB_tlv_responsetype);
                    }
                }
            }
            catch (Exception ex)
            {
                StatusOstOperacji = "Błąd:" + ex.Message;
            }
            finally
            {
            }
            return a;
        }
    }
}
