/*
 * String constants naming the INI keys for a cashier ID and a GSM password.
 */
namespace Sybeno.ECRTestApplication.Defines
{
    internal struct IniMobileTopUpKey
    {
        public const string CASHIER_ID = "CashierID";
        public const string GSM_PASSWORD = "GSMPassword";
    }
}
