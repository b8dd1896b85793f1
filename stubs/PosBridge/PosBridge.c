/*
 * Stand-in for PosBridge.dll, the terminal vendor's native bridge, and for the terminal, which is a device:
 * a small C library (libPosBridge.so) with only the functions that the 011 start calls, laid out as PBWrapper
 * declares them (UTF-16 strings; stdcall is the plain C convention here). It simulates the terminal:
 * Initialization fails without a terminal address; PayAppSell calls the callback with a filled
 * PB_PAYAPP_TRXEND, accepting a positive amount (status 0, with STAN, authorisation code, Tid, date and time)
 * and declining zero (status PB_TRX_DECLINED).
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>

#define PB_OK 0
#define PB_ERR_NOT_INITIALIZED 1
#define PB_ERR_NO_CONNECTION_PARAMS 2
#define PB_TRX_ACCEPTED 0
#define PB_TRX_DECLINED 5

typedef uint16_t wchar16;

typedef struct {
    uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

typedef struct {
    int32_t is_dcc_transaction;
    uint32_t currency_amount;
    uint32_t decimal_digits;
    char currency_code[4];
    float currency_rate;
    char fee_description[21];
    uint32_t decision_timeout;
    uint32_t decision_id;
} PB_PAYAPP_DCC_DATA;

typedef struct {
    int32_t trx_type;
    uint32_t amount;
    uint32_t STAN;
    wchar16 authorization_code[13];
    int32_t operator_code;
    wchar16 tid[9];
    SYSTEMTIME trx_datetime;
    wchar16 masked_pan_number[20];
    uint32_t amount_cb;
    wchar16 card_name[33];
    int32_t card_holder_auth_method;
    int32_t card_holder_input_method;
    int32_t card_holder_auth_entity;
    int32_t auth_mode;
    int32_t additional_data_count;
    void *additional_data;
    PB_PAYAPP_DCC_DATA dcc_data;
} PB_PAYAPP_TRXEND;

typedef void (*FnPayAppTrxEnd)(uint32_t trx_status, PB_PAYAPP_TRXEND *trx_details);

static int initialized;
static wchar16 terminal_tid[9];
static uint32_t stan;

static void copy16(wchar16 *to, const wchar16 *from, size_t size)
{
    size_t i = 0;
    for (; from && from[i] && i < size - 1; i++) to[i] = from[i];
    to[i] = 0;
}

static void ascii16(wchar16 *to, const char *from, size_t size)
{
    size_t i = 0;
    for (; from[i] && i < size - 1; i++) to[i] = (wchar16)(unsigned char)from[i];
    to[i] = 0;
}

uint32_t Initialization(const wchar16 *storage_path, const wchar16 *connection_params, const wchar16 *tid,
                        void *process_info_callback, uint32_t transmission_timeout, int32_t loging_to_file,
                        uint32_t report_data_cleaning_depth)
{
    if (connection_params == NULL || connection_params[0] == 0) return PB_ERR_NO_CONNECTION_PARAMS;
    copy16(terminal_tid, tid, sizeof terminal_tid / sizeof terminal_tid[0]);
    initialized = 1;
    return PB_OK;
}

uint32_t PayAppSell(FnPayAppTrxEnd trx_end_callback, uint32_t amount, uint32_t cb_amount,
                    const wchar16 *payment_title, uint32_t flags, int32_t operator_code)
{
    PB_PAYAPP_TRXEND trx;
    time_t now = time(NULL);
    struct tm *t = localtime(&now);
    char code[13];
    uint32_t status = amount > 0 ? PB_TRX_ACCEPTED : PB_TRX_DECLINED;

    if (!initialized) return PB_ERR_NOT_INITIALIZED;
    memset(&trx, 0, sizeof trx);
    trx.trx_type = 1;
    trx.amount = amount;
    trx.amount_cb = cb_amount;
    trx.STAN = ++stan;
    trx.operator_code = operator_code;
    if (status == PB_TRX_ACCEPTED) {
        snprintf(code, sizeof code, "%06u", (unsigned)((now * 7919u + trx.STAN * 104729u) % 1000000u));
        ascii16(trx.authorization_code, code, 13);
        ascii16(trx.masked_pan_number, "************4242", 20);
        ascii16(trx.card_name, "VISA", 33);
    }
    copy16(trx.tid, terminal_tid, 9);
    trx.trx_datetime.wYear = (uint16_t)(t->tm_year + 1900);
    trx.trx_datetime.wMonth = (uint16_t)(t->tm_mon + 1);
    trx.trx_datetime.wDayOfWeek = (uint16_t)t->tm_wday;
    trx.trx_datetime.wDay = (uint16_t)t->tm_mday;
    trx.trx_datetime.wHour = (uint16_t)t->tm_hour;
    trx.trx_datetime.wMinute = (uint16_t)t->tm_min;
    trx.trx_datetime.wSecond = (uint16_t)t->tm_sec;
    if (trx_end_callback) trx_end_callback(status, &trx);
    return PB_OK;
}

uint32_t Close(void)
{
    initialized = 0;
    return PB_OK;
}
