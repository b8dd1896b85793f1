// Stand-in for the eService terminal library's wrapper (esWrap) and for the terminal itself, which is a
// device: it simulates one terminal in memory. Only the enums and static methods that SyveTec's Form1 calls.
// The TCP link succeeds for a valid IP address and port, the serial link for a named port; the terminal is
// always ready; an amount that is not digits is refused; a sale of a positive amount is accepted and a zero
// amount declined; the batch and last-transaction calls answer from the sales made since the program started.
using System.Collections.Generic;
using System.Linq;
using System.Net;

public static class esWrap
{
    public enum ecr_status { ECR_OK, ECR_NO_TERMINAL_DATA, ECR_CONNECTION_ERROR, ECR_WRONG_DATA, ECR_NOT_LINKED }
    public enum ecr_communicationProtocol { PROTOCOL_ESERVICE }
    public enum comm_SerialDataMode { SERIAL_COM_8N1 }
    public enum comm_SerialBaudrate { SERIAL_COM_BR_115200 }
    public enum ecr_HandlingTerminalRequestsMode { REQUESTS_HANDLE_CHOSEN_BY_TERMINAL }
    public enum ecr_terminalStatus { STATUS_UNKNOWN, STATUS_READY_FOR_NEW_TRAN, STATUS_RECON_NEEDED, STATUS_BATCH_COMPLETED, STATUS_BUSY, STATUS_APP_ERROR }
    public enum ecr_transactionType { TRANS_UNKNOWN, TRANS_SALE }
    public enum ecr_transactionResult { RESULT_UNKNOWN, RESULT_TRANS_ACCEPTED, RESULT_TRANS_DECLINED, RESULT_NO_CONNECTION }

    static bool linked;
    static string amount;
    static ecr_transactionType type;
    static uint transactionId;
    static readonly List<ecr_transactionResult> batch = new List<ecr_transactionResult>();

    static ecr_status Linked(ecr_status ok) => linked ? ok : ecr_status.ECR_NOT_LINKED;

    public static void ES_initialize() { linked = false; amount = null; type = ecr_transactionType.TRANS_UNKNOWN; }

    public static ecr_status ES_setProtocol(ecr_communicationProtocol protocol) => ecr_status.ECR_OK;

    public static ecr_status ES_setTcpIpLink(string ip, ushort port, uint timeout)
    {
        linked = port > 0 && IPAddress.TryParse(ip, out _);
        return linked ? ecr_status.ECR_OK : ecr_status.ECR_CONNECTION_ERROR;
    }

    public static ecr_status ES_setSerialLink(string port, comm_SerialDataMode mode, comm_SerialBaudrate baudrate, uint timeout)
    {
        linked = !string.IsNullOrEmpty(port);
        return linked ? ecr_status.ECR_OK : ecr_status.ECR_CONNECTION_ERROR;
    }

    public static ecr_status ES_setCashRegisterId(byte[] id) => Linked(ecr_status.ECR_OK);

    public static ecr_status ES_setHandleTerminalRequests(ecr_HandlingTerminalRequestsMode mode) => Linked(ecr_status.ECR_OK);

    public static ecr_status ES_getTerminalStatus() => Linked(ecr_status.ECR_OK);

    public static ecr_status ES_readTerminalStatus(out ecr_terminalStatus status)
    {
        status = linked ? ecr_terminalStatus.STATUS_READY_FOR_NEW_TRAN : ecr_terminalStatus.STATUS_UNKNOWN;
        return Linked(ecr_status.ECR_OK);
    }

    public static ecr_status ES_setTransactionType(ecr_transactionType transactionType)
    {
        type = transactionType;
        return Linked(ecr_status.ECR_OK);
    }

    public static ecr_status ES_readTransactionType(out ecr_transactionType transactionType)
    {
        transactionType = type;
        return Linked(ecr_status.ECR_OK);
    }

    public static ecr_status ES_setTransactionAmount(string value)
    {
        if (string.IsNullOrEmpty(value) || !value.All(char.IsDigit)) return ecr_status.ECR_WRONG_DATA;
        amount = value;
        return Linked(ecr_status.ECR_OK);
    }

    public static ecr_status ES_startTransaction()
    {
        if (!linked || amount == null || type != ecr_transactionType.TRANS_SALE) return ecr_status.ECR_WRONG_DATA;
        batch.Add(ulong.Parse(amount) > 0 ? ecr_transactionResult.RESULT_TRANS_ACCEPTED : ecr_transactionResult.RESULT_TRANS_DECLINED);
        amount = null;
        return ecr_status.ECR_OK;
    }

    public static ecr_status ES_readTransactionResult(out ecr_transactionResult result)
    {
        result = batch.Count > 0 ? batch[batch.Count - 1] : ecr_transactionResult.RESULT_UNKNOWN;
        return batch.Count > 0 ? Linked(ecr_status.ECR_OK) : ecr_status.ECR_NO_TERMINAL_DATA;
    }

    public static ecr_status ES_getLastTransactionData() => batch.Count > 0 ? Linked(ecr_status.ECR_OK) : ecr_status.ECR_NO_TERMINAL_DATA;

    // No operation is ever left unfinished on this terminal.
    public static ecr_status ES_continueTransaction() => ecr_status.ECR_NO_TERMINAL_DATA;

    public static ecr_status ES_setTransactionId(uint id)
    {
        transactionId = id;
        return Linked(ecr_status.ECR_OK);
    }

    public static ecr_status ES_getSingleTransactionFromBatch() =>
        transactionId >= 1 && transactionId <= batch.Count ? Linked(ecr_status.ECR_OK) : ecr_status.ECR_NO_TERMINAL_DATA;

    public static ecr_status ES_getBatchSummary()
    {
        batch.Clear();
        return Linked(ecr_status.ECR_OK);
    }
}
