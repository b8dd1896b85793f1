/*
 * Holds the section and key names used to look values up in the terminal's ini configuration file.
 * Each struct is only a container of string constants, one struct per section plus one struct
 * listing the section names. Wczytywanie_Danych_Transakcji combines an IniSection name with a key
 * from these structs when it reads values.
 */
namespace Terminal_POLCARD_Platnosc
{
    internal struct IniConfigurationKey
    {
        public const string TERMINAL_IP_ADDRESS = "TerminalIPAddress";
        public const string SSL_CERT_PATH = "CertificationPath";
    }

    internal struct IniMobileTopUpKey
    {
        public const string CASHIER_ID = "CashierID";
        public const string GSM_PASSWORD = "GSMPassword";
    }

    internal struct IniSection
    {
        public const string TRANSACTION = "Transaction";
        public const string CONFIGURATION = "Configuration";
        public const string MOBILE_TOP_UP = "MobileTopUp";
        public const string TAX_FREE_REFUND = "TaxFreeRefund";
    }

    internal struct IniTFRKey
    {
        public const string FORM_NUMBER = "FormNumber";
    }

    internal struct IniTransactionKey
    {
        public const string AMOUNT_1_LABEL = "Amount1Label";
        public const string AMOUNT_1 = "Amount1";
        public const string AMOUNT_2 = "Amount2";
        public const string AMOUNT_3 = "Amount3";
        public const string Port = "Port";
        public const string CUSTOM_LINE_1 = "CustomLine1";
        public const string CASHIER_ID = "CashierID";
        public const string TABLE_ID = "TableID";
        /// <summary>
        /// These three Transaction keys are stored at indexes 6, 7 and 8 of the array that
        /// Wydaj_Dane_z_pliku returns.
        /// </summary>
        public const string LAB_tlv_wersja = "Wersja";
        public const string LAB_tlv_datawersji = "DataWersji";
        public const string LAB_tlv_responsetype = "responsetype";
    }
}
