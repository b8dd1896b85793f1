/*
 * Declares the managed signatures for calling a native DLL loaded from a fixed absolute path. The
 * calls cover setup, synchronisation, shutdown, a version query and a connection test, plus
 * payment, refund, reversal and report requests. Callbacks are stdcall delegates passed as IntPtr,
 * and the structs here must keep the field order and sizes the native side expects.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Polskie_GalveZa_Pin_Pad
{
    class PBWrapper
    {
        /// <summary>
        /// To pass this as Initialization's ProccessInfoCallback, convert an instance with
        /// Marshal.GetFunctionPointerForDelegate. Keep the delegate referenced, or the GC can
        /// collect it while native code still holds the pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate void FnAppsProcessInfo(UInt32 application, UInt32 phase_id, String phase_description);

        /// <summary>
        /// These are plain codes, not bit flags: 0x005 equals 0x001 | 0x004, so values must not be
        /// combined.
        /// </summary>
        private enum PB_POS_APPS : int
        {
            PB_PA_PAYOPT = 0x001,
            PB_PA_UTAOPT = 0x002,
            PB_PA_EVOPT = 0x004,
            PB_PA_BILLOPT = 0x005,
            PB_PA_DEVSRV = 0x006,
            PB_PA_LOYOPT = 0x007,
            PB_PA_BILLBB = 0x008,
            PB_PA_COUPAPP = 0x009,
            PB_PA_GIFTAPP = 0x00A
        };

        /// <summary>
        /// The eight UInt16 fields are in Win32 SYSTEMTIME order. C# structs default to sequential
        /// layout, and this one is embedded in PB_PAYAPP_TRXEND, so reordering fields shifts every
        /// later field.
        /// </summary>
        public struct SYSTEMTIME
        {
            public UInt16 wYear;
            public UInt16 wMonth;
            public UInt16 wDayOfWeek;
            public UInt16 wDay;
            public UInt16 wHour;
            public UInt16 wMinute;
            public UInt16 wSecond;
            public UInt16 wMilliseconds;
        }

        /// <summary>
        /// Every import repeats this absolute path, so the DLL must exist at exactly that location
        /// or the first call throws DllNotFoundException.
        /// </summary>
        [DllImport(@"C:\TaltavioPinPad\PosBridge.dll", CharSet = CharSet.Unicode)]
        public static extern UInt32 Initialization([MarshalAs(UnmanagedType.LPWStr)] String storage_path, [MarshalAs(UnmanagedType.LPWStr)] String connection_params, [MarshalAs(UnmanagedType.LPWStr)] String tid, IntPtr ProccessInfoCallback, UInt32 transmission_timeout, Int32 loging_to_file, UInt32 report_data_cleaning_depth);

        [DllImport(@"C:\TaltavioPinPad\PosBridge.dll")]
        public static extern UInt32 Synchronize();

        [DllImport(@"C:\TaltavioPinPad\PosBridge.dll")]
        public static extern UInt32 Close();

        [DllImport(@"C:\TaltavioPinPad\PosBridge.dll")]
        public static extern UInt32 GetPosBridgeVersion(ref UInt16 MajorVersion, ref UInt16 MinorVersion, ref UInt16 BuildNumber, ref UInt16 RevisionNumber);

        /// <summary>
        /// VBByRefStr passes tid in a buffer the native side may change, and the changed text is
        /// copied back into the caller's string.
        /// </summary>
        [DllImport(@"C:\TaltavioPinPad\PosBridge.dll", CharSet = CharSet.Unicode)]
        public static extern UInt32 ConnectionTest(UInt32 application, [MarshalAs(UnmanagedType.VBByRefStr)] ref String tid);

        /// <summary>
        /// Same rule as FnAppsProcessInfo: convert it to a function pointer for the PayApp
        /// trx_end_callback parameter and keep the delegate alive until native code stops calling
        /// it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate void FnPayAppTrxEnd(UInt32 trx_status, IntPtr trx_details_ptr);

        /// <summary>
        /// With default packing, two bytes of padding follow the 16-bit tag, so length sits at
        /// offset 4. value is an unmanaged pointer and must be read through Marshal.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PB_PAYAPP_ADDITIONAL_DATA
        {
            public UInt16 tag;
            public Int32 length;
            public IntPtr value;
        };

        /// <summary>
        /// This struct declares no CharSet, so its ByValTStr fields use the default Ansi
        /// marshalling, one byte per character. SizeConst counts the terminator, so currency_code
        /// holds at most 3 characters. Boolean marshals as a 4-byte Win32 BOOL.
        /// </summary>
        public struct PB_PAYAPP_DCC_DATA
        {
            public Boolean is_dcc_transaction;
            public UInt32 currency_amount;
            public UInt32 decimal_digits;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
            public String currency_code;
            public Single currency_rate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public String fee_description;
            public UInt32 decision_timeout;
            public UInt32 decision_id;
        }


        /// <summary>
        /// Because of Unicode, the ByValTStr fields here are UTF-16 and hold SizeConst minus one
        /// characters; for example, authorization_code takes 13 chars, which is 12 plus the
        /// terminator. dcc_data is embedded by value, so its size is part of this struct's.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PB_PAYAPP_TRXEND
        {
            public Int32 trx_type;
            public UInt32 amount;
            public UInt32 STAN;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public String authorization_code;
            public Int32 operator_code;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public String tid;
            public SYSTEMTIME trx_datetime;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public String masked_pan_number;
            public UInt32 amount_cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public String card_name;
            public Int32 card_holder_auth_method;
            public Int32 card_holder_input_method;
            public Int32 card_holder_auth_entity;
            public Int32 auth_mode;
            public Int32 additional_data_count;
            public IntPtr additional_data;
            public PB_PAYAPP_DCC_DATA dcc_data;
        } ;


        // Sell
        [DllImport(@"C:\TaltavioPinPad\PosBridge.dll", CharSet = CharSet.Unicode)]
        public static extern UInt32 PayAppSell(IntPtr trx_end_callback, UInt32 amount, UInt32 cb_amount, String payment_title, UInt32 flags, Int32 operator_code);

        // Refund
        [DllImport(@"C:\TaltavioPinPad\PosBridge.dll")]
        public static extern UInt32 PayAppRefund(IntPtr trx_end_callback, UInt32 amount, UInt32 flags, Int32 operator_code);

        // Reversal
        [DllImport(@"C:\TaltavioPinPad\PosBridge.dll")]
        public static extern UInt32 PayAppReversal(IntPtr trx_end_callback, UInt32 amount, UInt32 STAN, UInt32 flags, Int32 operator_code);

        // End Of Day Report
        [DllImport(@"C:\TaltavioPinPad\PosBridge.dll")]
        public static extern UInt32 PayAppEodReportRequest(IntPtr trx_end_callback, Int32 operator_code);

        // POS Report
        [DllImport(@"C:\TaltavioPinPad\PosBridge.dll")]
        public static extern UInt32 PayAppPosReportRequest(IntPtr trx_end_callback, Boolean eod_report, ref UInt32 records_count, Int32 operator_code);

    }
}
