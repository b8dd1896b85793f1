/*
 * Holds the INI section and key names as string constants inside empty structs, so each struct
 * groups the names for one section.
 */
namespace SyveTec
{
    internal struct IniConfigurationKey
    {
        public const string SSL_CERT_PATH = "CertificationPath";
    }

    internal struct IniMobileTopUpKey
    {
        public const string CASHIER_ID = "CashierID";

        public const string GSM_PASSWORD = "GSMPassword";
    }

    /// <summary>
    /// These are section headers, and the struct names suggest which key struct goes with each one.
    /// Wczytywanie_Danych_Transakcji passes the same text as literals, so renaming a value here
    /// does not change what it reads.
    /// </summary>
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

        public const string CUSTOM_LINE_1 = "CustomLine1";

        public const string CASHIER_ID = "CashierID";

        public const string TABLE_ID = "TableID";
    }
}
