/*
 * String constants naming INI keys for the first amount, its label, a custom line, and cashier and
 * table IDs.
 */
namespace Sybeno.ECRTestApplication.Defines
{
    internal struct IniTransactionKey
    {
        public const string AMOUNT_1_LABEL = "Amount1Label";
        public const string AMOUNT_1 = "Amount1";
        public const string CUSTOM_LINE_1 = "CustomLine1";
        /// <summary>
        /// Same key text as the mobile top-up cashier key, so only the section tells them apart.
        /// </summary>
        public const string CASHIER_ID = "CashierID";
        public const string TABLE_ID = "TableID";
    }
}
