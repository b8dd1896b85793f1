/*
 * Holds the section and key names used to look up values in an INI configuration file. Each struct
 * groups the key names of one section, and a reader passes one section constant with one key
 * constant, as Wydaj_Dane_z_pliku does with Transaction/Amount1 and Configuration/Tid.
 */
using System;

namespace Polskie_GalveZa_Pin_Pad
{
    struct IniSection
    {
        public const String TRANSACTION = "Transaction";
        public const String CONFIGURATION = "Configuration";
        public const String MOBILE_TOP_UP = "MobileTopUp";
        public const String TAX_FREE_REFUND = "TaxFreeRefund";

    }

    struct IniTransactionKey
    {
        public const String AMOUNT_1_LABEL = "Amount1Label";
        public const String AMOUNT_1 = "Amount1";
        public const String CUSTOM_LINE_1 = "CustomLine1";
        public const String CASHIER_ID = "CashierID";
        public const String TABLE_ID = "TableID";

    }

    struct IniConfigurationKey
    {
        public const String TERMINAL_IP_ADDRESS = "TerminalIPAddress";
        public const String TID = "Tid";
        public const String SSL_CERT_PATH = "CertificationPath";
    }

    struct IniMobileTopUpKey
    {
        /// <summary>
        /// This is the same string as IniTransactionKey.CASHIER_ID, so only the section passed with
        /// it decides which entry is read.
        /// </summary>
        public const String CASHIER_ID = "CashierID";
        public const String GSM_PASSWORD = "GSMPassword";
    }

    struct IniTFRKey
    {
        public const String FORM_NUMBER = "FormNumber";
    }
}
