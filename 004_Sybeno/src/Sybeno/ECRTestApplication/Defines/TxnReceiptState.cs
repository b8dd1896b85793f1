/*
 * Two-state transaction receipt flag backed by a ushort, where 0 is disabled and 1 is enabled.
 */
namespace Sybeno.ECRTestApplication.Defines
{
    public enum TxnReceiptState : ushort
    {
        TXN_RECEIPT_DISABLED = 0x0,
        TXN_RECEIPT_ENABLED = 0x1,
    }
}
