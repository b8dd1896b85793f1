/*
 * String constants naming four INI sections; as const fields, their values are compiled into each
 * caller.
 */
namespace Sybeno.ECRTestApplication.Defines
{
    internal struct IniSection
    {
        public const string TRANSACTION = "Transaction";
        public const string CONFIGURATION = "Configuration";
        public const string MOBILE_TOP_UP = "MobileTopUp";
        public const string TAX_FREE_REFUND = "TaxFreeRefund";
    }
}
