/*
 * Static helpers for the ECR test application. Lookup tables turn numeric codes from the terminal
 * (request results, transaction types, entry methods, card-track reads, transaction statuses,
 * currencies and flags) into display text, and GetTransactionTypeNum maps transaction names back
 * to numbers. The amount helpers strip the PLN prefix, separators and non-breaking spaces and work
 * on the remaining digits as minor units; FormatAmount relies on GetNumericAmountValue on every
 * key press to keep a text box in PLN form. TLVFieldUnpack validates a received frame's header
 * through ParseHeader and, for a print-request frame, copies out its tag, length and value bytes.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;

namespace Sybeno.ECRTestApplication.ECRUtil
{
    class Util
    {
        /// <summary>
        /// The private constructor blocks instantiation; every member is called through the type.
        /// </summary>
        private Util()
        { }

        #region ECR Server handling functions
        /// <summary>
        /// Kill All the thread on exit
        /// </summary>
        /// <param name="CurrentThread"></param>
        public static void KillThread(Thread CurrentThread)
        {
            // A null thread or one that has already ended is skipped; only a running thread is
            // asked to abort.
            if (CurrentThread != null)
            {
                if (CurrentThread.IsAlive)
                {
                    try
                    {
                        // Abort does not wait for the thread to end. Any exception it raises is
                        // caught and its stack trace is written to the console, so the caller
                        // never sees it.
                        CurrentThread.Abort();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.StackTrace);
                    }
                }
            }
            // The parameter is passed by value, so this only clears the local copy; the caller's
            // variable still refers to the thread.
            CurrentThread = null;
        }
        /// <summary>
        /// Convert DiagRequest result Number to String
        /// </summary>
        /// <param name="DiagRequest">DiagRequest result value</param>
        /// <returns>Result string</returns>
        public static string GetDiagRequestString(short DiagRequest)
        {
            string DiagRequestString;
            // Codes 0 through 20 each map to a fixed text. For example, 5 gives "Reception
            // Timeout".
            switch (DiagRequest)
            {
                case 0:
                    DiagRequestString = "OK";
                    break;
                case 1:
                    DiagRequestString = "Unable To Connect";
                    break;
                case 2:
                    DiagRequestString = "Unable To Send Request";
                    break;
                case 3:
                    DiagRequestString = "Bad Request Format";
                    break;
                case 4:
                    DiagRequestString = "Bad Request Size";
                    break;
                case 5:
                    DiagRequestString = "Reception Timeout";
                    break;
                case 6:
                    DiagRequestString = "Reception Error";
                    break;
                case 7:
                    DiagRequestString = "Bad Response Format";
                    break;
                case 8:
                    DiagRequestString = "Bad Response Size";
                    break;
                case 9:
                    DiagRequestString = "PED Not Authenticated";
                    break;
                case 10:
                    DiagRequestString = "No Received Data";
                    break;
                case 11:
                    DiagRequestString = "Failure To Start Server";
                    break;
                case 12:
                    DiagRequestString = "Server Already Started";
                    break;
                case 13:
                    DiagRequestString = "Failure to Stop Server";
                    break;
                case 14:
                    DiagRequestString = "Server Already Stopped";
                    break;
                case 15:
                    DiagRequestString = "Error Winsock Library";
                    break;
                case 16:
                    DiagRequestString = "Error Socket Creation";
                    break;
                case 17:
                    DiagRequestString = "Error Binding Socket";
                    break;
                case 18:
                    DiagRequestString = "Error Listening Socket";
                    break;
                case 19:
                    DiagRequestString = "Error To Accept Connection";
                    break;
                case 20:
                    DiagRequestString = "Event Server Is Down";
                    break;
                // Any other value, such as 21 or a negative code, yields "Unknown".
                default:
                    DiagRequestString = "Unknown";
                    break;
            }
            return DiagRequestString;
        }

        /// <summary>
        /// Convert TransactionType Number to String
        /// </summary>
        /// <param name="TransactionTypeNum">TransactionType result value</param>
        /// <returns>Result string</returns>
        public static string GetTransactionTypeString(short TransactionTypeNum)
        {
            string TransactionTypeString;
            // Codes 0 to 14 use exactly the names that GetTransactionTypeNum accepts, so a name
            // returned here converts back to the same number. Values outside that range give
            // "Unknown".
            switch (TransactionTypeNum)
            {
                case 0:
                    TransactionTypeString = "SALE";
                    break;
                case 1:
                    TransactionTypeString = "REFUND";
                    break;
                case 2:
                    TransactionTypeString = "VOID";
                    break;
                case 3:
                    TransactionTypeString = "DUPLICATA";
                    break;
                case 4:
                    TransactionTypeString = "CASH ADVANCE";
                    break;
                case 5:
                    TransactionTypeString = "PWCB";
                    break;
                case 6:
                    TransactionTypeString = "PRE-AUTH";
                    break;
                case 7:
                    TransactionTypeString = "COMPLETION";
                    break;
                case 8:
                    TransactionTypeString = "VERIFY ACCOUNT";
                    break;
                case 9:
                    TransactionTypeString = "REVERSAL";
                    break;
                case 10:
                    TransactionTypeString = "FORCE";
                    break;
                case 11:
                    TransactionTypeString = "MOTO SALE";
                    break;
                case 12:
                    TransactionTypeString = "MOTO REFUND";
                    break;
                case 13:
                    TransactionTypeString = "PRE-AUTH REVERSAL";
                    break;
                case 14:
                    TransactionTypeString = "CANCEL";
                    break;
                default:
                    TransactionTypeString = "Unknown";
                    break;
            }
            return TransactionTypeString;
        }

        /// <summary>
        /// Convert TransactionType String to Number
        /// </summary>
        /// <param name="TransactionTypeString">TransactionType result String</param>
        /// <returns>Result number</returns>
        public static short GetTransactionTypeNum(string TransactionTypeString)
        {
            short TransactionType;
            // Matching is case-insensitive through ToUpper, so "moto sale" gives 11. Spacing must
            // be exact: " SALE" or "MOTO  SALE" fall to default. A null argument throws, because
            // ToUpper is called before any check.
            switch (TransactionTypeString.ToUpper())
            {
                case "SALE":
                    TransactionType = 0;
                    break;
                case "REFUND":
                    TransactionType = 1;
                    break;
                case "VOID":
                    TransactionType = 2;
                    break;
                case "DUPLICATA":
                    TransactionType = 3;
                    break;
                case "CASH ADVANCE":
                    TransactionType = 4;
                    break;
                case "PWCB":
                    TransactionType = 5;
                    break;
                case "PRE-AUTH":
                    TransactionType = 6;
                    break;
                case "COMPLETION":
                    TransactionType = 7;
                    break;
                case "VERIFY ACCOUNT":
                    TransactionType = 8;
                    break;
                case "REVERSAL":
                    TransactionType = 9;
                    break;
                case "FORCE":
                    TransactionType = 10;
                    break;
                case "MOTO SALE":
                    TransactionType = 11;
                    break;
                case "MOTO REFUND":
                    TransactionType = 12;
                    break;
                case "PRE-AUTH REVERSAL":
                    TransactionType = 13;
                    break;
                case "CANCEL":
                    TransactionType = 14;
                    break;
                default:
                    // -1 marks an unrecognised name. It lies outside 0 to 14, so
                    // GetTransactionTypeString turns it back into "Unknown".
                    TransactionType = -1;
                    break;
            }
            return TransactionType;
        }

        /// <summary>
        /// Convert EntryMethod result Number to String
        /// </summary>
        /// <param name="EntryMethod"></param>
        /// <returns>Result String</returns>
        public static string GetEntryMethodString(string EntryMethod)
        {
            string EntryMethodString;
            // This overload compares whole strings, so only "0" to "6" match. Inputs such as "01",
            // " 1" or null go to default and give "Unknown".
            switch (EntryMethod)
            {
                case "0":
                    EntryMethodString = "None";
                    break;
                case "1":
                    EntryMethodString = "Keyed";
                    break;
                case "2":
                    EntryMethodString = "Swiped";
                    break;
                case "3":
                    EntryMethodString = "Inserted";
                    break;
                case "4":
                    EntryMethodString = "Waved";
                    break;
                case "5":
                    EntryMethodString = "Keyed Not Present";
                    break;
                case "6":
                    EntryMethodString = "Swiped Fallback";
                    break;
                default:
                    EntryMethodString = "Unknown";
                    break;
            }
            return EntryMethodString;
        }

        /// <summary>
        /// Convert read track status result Number to String
        /// </summary>
        /// <param name="ReadTrackStatus">Result Of Reading Track</param>
        /// <returns></returns>
        public static string GetReadTrackStatusString(short ReadTrackStatus)
        {
            string ReadTrackStatusString;
            // Codes 0 to 9 map to track-read texts. The fallback here is upper-case "UNKNOWN",
            // unlike the other lookups, so callers that compare text must match that case.
            switch (ReadTrackStatus)
            {
                case 0:
                    ReadTrackStatusString = "ISO OK";
                    break;
                case 1:
                    ReadTrackStatusString = "DEF SEP";
                    break;
                case 2:
                    ReadTrackStatusString = "DEF_PAR";
                    break;
                case 3:
                    ReadTrackStatusString = "DEF LRC";
                    break;
                case 4:
                    ReadTrackStatusString = "DEF LUH";
                    break;
                case 5:
                    ReadTrackStatusString = "DEF NUM";
                    break;
                case 6:
                    ReadTrackStatusString = "EMPTY DATA";
                    break;
                case 7:
                    ReadTrackStatusString = "USER CANCELLED";
                    break;
                case 8:
                    ReadTrackStatusString = "NO ISO TRACK";
                    break;
                case 9:
                    ReadTrackStatusString = "NOT ALLOWED";
                    break;
                default:
                    ReadTrackStatusString = "UNKNOWN";
                    break;
            }
            return ReadTrackStatusString;
        }

        /// <summary>
        /// Convert TransactionStatus Number to String
        /// </summary>
        /// <param name="TransctionStatus">TransactionStatus result value</param>
        /// <returns>Result string</returns>
        public static string GetTransactionStatusString(short TransctionStatus)
        {
            string TransactionStatus;
            // Codes 0 to 14 map to status texts; anything else, including negative values, yields
            // "Unknown".
            switch (TransctionStatus)
            {
                case 0:
                    TransactionStatus = "Authorised";
                    break;
                case 1:
                    TransactionStatus = "Not Authorised";
                    break;
                case 2:
                    TransactionStatus = "Not Processed";
                    break;
                case 3:
                    TransactionStatus = "Unable To Authorise";
                    break;
                case 4:
                    TransactionStatus = "Unable To Process";
                    break;
                case 5:
                    TransactionStatus = "Unable To Connect";
                    break;
                case 6:
                    TransactionStatus = "Void";
                    break;
                case 7:
                    TransactionStatus = "Cancelled";
                    break;
                case 8:
                    TransactionStatus = "Invalid Password";
                    break;
                case 9:
                    TransactionStatus = "Amount Exceed Max";
                    break;
                case 10:
                    TransactionStatus = "Connection Failure";
                    break;
                case 11:
                    TransactionStatus = "Timeout Reached";
                    break;
                case 12:
                    TransactionStatus = "Invoice Not Found";
                    break;
                case 13:
                    TransactionStatus = "CashBack Exceed Maximum Limit";
                    break;
                case 14:
                    TransactionStatus = "CashBack Not Allowed";
                    break;
                default:
                    TransactionStatus = "Unknown";
                    break;
            }
            return TransactionStatus;
        }

        /// <summary>
        /// Convert EntryMethod result Number to String
        /// </summary>
        /// <param name="EntryMethod">EntryMethod result value</param>
        /// <returns>Result string</returns>
        public static string GetEntryMethodString(short EntryMethod)
        {
            string EntryMethodString;
            // This is the same table as the string overload, chosen when the entry method is
            // passed as a number. For example, 3 gives "Inserted" and 7 gives "Unknown".
            switch (EntryMethod)
            {
                case 0:
                    EntryMethodString = "None";
                    break;
                case 1:
                    EntryMethodString = "Keyed";
                    break;
                case 2:
                    EntryMethodString = "Swiped";
                    break;
                case 3:
                    EntryMethodString = "Inserted";
                    break;
                case 4:
                    EntryMethodString = "Waved";
                    break;
                case 5:
                    EntryMethodString = "Keyed Not Present";
                    break;
                case 6:
                    EntryMethodString = "Swiped Fallback";
                    break;
                default:
                    EntryMethodString = "Unknown";
                    break;
            }
            return EntryMethodString;
        }
        #endregion

        #region Validation
        /// <summary>
        /// Check Amount valid or not
        /// </summary>
        /// <param name="StringAmount"></param>
        /// <returns></returns>
        public static int IsValidAmount(string StringAmount)
        {//remove currency symbol and decimal symbol from amount String
            // The currency text, both separators and non-breaking spaces are removed, so an amount
            // written by FormatAmount such as "PLN1.234.56" becomes the digit string "123456". A
            // null argument throws here, before the try.
            StringAmount = StringAmount.Replace("PLN", "");
            StringAmount = StringAmount.Replace(",", "");
            StringAmount = StringAmount.Replace(".", "");
            StringAmount = StringAmount.Replace("\u00A0", "");
            // An empty result, as from "PLN" alone or an empty box, counts as valid and returns 0.
            if (StringAmount == "")
            {
                return 0;
            }
            try
            {
                // Only parseability is tested; the parsed number is discarded. A return of 0 means
                // valid and -1 means invalid. int.Parse also accepts a leading sign and
                // surrounding white space, so "-5" passes.
                int.Parse(StringAmount);
                return 0;
            }
            catch
            {
                MessageBox.Show("Invalid amount format" +
                    "\nPlease re-enter a valid amount", "Notification",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -1;
            }
        }

        /// <summary>
        /// Get Amount to double value to process
        /// </summary>
        /// <param name="StringAmount">String Amount</param>
        /// <returns>Amount</returns>
        public static double GetNumericAmountValue(string StringAmount)
        {
            // The same stripping as IsValidAmount removes the decimal point, so the result counts
            // minor units. For example, "PLN12.34" gives 1234, and callers divide by 100 for the
            // amount, as FormatAmount does.
            StringAmount = StringAmount.Replace("PLN", "");
            StringAmount = StringAmount.Replace(",", "");
            StringAmount = StringAmount.Replace(".", "");
            StringAmount = StringAmount.Replace("\u00A0", "");
            try
            {
                // Empty text returns 0 without parsing. A double holds digit strings far beyond
                // the int limit, so "3000000000" parses here even though IsValidAmount rejects it.
                return (StringAmount == "" ? 0 : double.Parse(StringAmount));
            }
            catch
            {
                // A parse failure shows the same message as IsValidAmount but returns 0, which
                // callers cannot tell apart from an empty or zero amount.
                MessageBox.Show("Invalid amount format" +
                    "\nPlease re-enter a valid amount", "Notification",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 0;
            }
        }

        /// <summary>
        /// Pad buffer on the left
        /// </summary>
        /// <param name="Buffer"></param>
        /// <param name="PaddingChar"></param>
        /// <param name="SizeOfBuffer"></param>
        /// <returns></returns>
        public static string LeftPaddingSting(string Buffer, char PaddingChar, int SizeOfBuffer)
        {
            // The starting length is read once, so the loop adds exactly SizeOfBuffer minus that
            // length characters. For example, ("42", '0', 5) gives "00042". A buffer already at or
            // beyond SizeOfBuffer is returned unchanged, not cut.
            int DiffSize = Buffer.Length;
            for (int i = 0; i < (SizeOfBuffer - DiffSize); i++)
                Buffer = Buffer.Insert(0, PaddingChar.ToString());
            return Buffer;
        }

        /// <summary>
        /// Pad buffer on the right
        /// </summary>
        /// <param name="Buffer"></param>
        /// <param name="PaddingChar"></param>
        /// <param name="SizeOfBuffer"></param>
        /// <returns></returns>
        public static string RightPaddingSting(string Buffer, char PaddingChar, int SizeOfBuffer)
        {
            // This mirrors LeftPaddingSting but appends at the end. For example, ("AB", ' ', 4)
            // gives "AB  ". Longer input is returned as it is.
            int DiffSize = Buffer.Length;
            for (int i = 0; i < (SizeOfBuffer - DiffSize); i++)
                Buffer = Buffer.Insert(Buffer.Length, PaddingChar.ToString());
            return Buffer;
        }

        /// <summary>
        /// Get currency symbol
        /// </summary>
        /// <param name="CurrencyNum">Currency number as per DO_IDENTIFICATION response</param>
        /// <returns>Symbol</returns>
        public static string GetCurrencySymbol(string CurrencyNum)
        {
            short _CurrencyNum;
            try
            {
                // short.Parse tolerates surrounding white space. Null, non-numeric text or a value
                // outside the short range is caught below and yields an empty string instead of an
                // exception.
                _CurrencyNum = short.Parse(CurrencyNum);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return "";
            }
            string symbol;
            // The cases follow the numeric currency codes named in their side comments. A literal
            // such as 036 is plain decimal 36 in C#, so "036" and "36" both give "AUD".
            switch (_CurrencyNum)
            {
                case 036:
                    symbol = "AUD";	//036	Australian Dollar
                    break;
                case 124:
                    symbol = "CAD";	//124	Canadian Dollar
                    break;
                case 156:
                    symbol = "CNY";	//156	Yuan Renminbi (China)
                    break;
                case 203:
                    symbol = "CZK";	//203	Czech Koruna
                    break;
                case 208:
                    symbol = "DKK";	//208	Danish Krone
                    break;
                case 344:
                    symbol = "HKD";	//344	Hong Kong Dollar
                    break;
                case 348:
                    symbol = "HUF";	//348	Forint
                    break;
                case 376:
                    symbol = "ILS";	//376	New Israeli Sheqel
                    break;
                case 392:
                    symbol = "JPY";	//392	Yen
                    break;
                case 410:
                    symbol = "KRW";	//410	Won
                    break;
                case 554:
                    symbol = "NZD";	//554	New Zealand Dollar
                    break;
                case 578:
                    symbol = "NOK";	//578	Norwegian Krone
                    break;
                case 643:
                    symbol = "RUB";	//643	Russian Ruble
                    break;
                case 682:
                    symbol = "SAR";	//682	Saudi Riyal
                    break;
                case 702:
                    symbol = "SGD";	//702	Singapore Dollar
                    break;
                case 710:
                    symbol = "ZAR";	//710	Rand
                    break;
                case 752:
                    symbol = "SEK";	//752	Swedish Krona
                    break;
                case 756:
                    symbol = "CHF";	//756	Swiss Franc
                    break;
                case 784:
                    symbol = "AED";	//784	UAE Dirham
                    break;
                case 826:
                    symbol = "GBP";	//826	Pound Sterling
                    break;
                case 840:
                    symbol = "USD";	//840	US Dollar
                    break;
                case 949:
                    symbol = "TRY";	//949	Turkish lira
                    break;
                case 978:
                    symbol = "EUR";	//978	Euro
                    break;
                case 985:
                    symbol = "PLN";	//985	Poland PLN Poland
                    break;
                default:
                    // An unlisted code comes back as its number without leading zeros. For
                    // example, "0100" gives "100".
                    symbol = _CurrencyNum.ToString();
                    break;
            }
            return symbol;
        }

        /// <summary>
        /// Get bool string from byte
        /// </summary>
        /// <param name="BoolValue">0/1</param>
        /// <returns>True/False</returns>
        public static string GetBoolString(short BoolValue)
        {
            string BoolString;
            // Only 0 and 1 are mapped; 2 or -1 give "Unknown" instead of being treated as true.
            switch (BoolValue)
            {
                case 0:
                    BoolString = "False";
                    break;
                case 1:
                    BoolString = "True";
                    break;
                default:
                    BoolString = "Unknown";
                    break;
            }
            return BoolString;
        }
        #endregion

        #region Comment
        /// <summary>
        /// To Format the Amount String
        /// </summary>
        /// <param name="TB"></param>
        /// <param name="KeyPressEvent"></param>
        public static void FormatAmount(TextBox TB, KeyPressEventArgs e)
        {
            // 8 is the character code that KeyChar carries for Backspace.
            const short BackSpace = 8;
            // The digit string is checked against this cap before a digit is added, so at most 8
            // digits are held and the largest amount is 999999.99.
            const short MaxInput = 8;

            double NewAmount;
            string PreviousAmount;
            // The current text is reduced to its minor-unit number and turned back into a string.
            // For example, "PLN12.34" becomes "1234", and an empty box becomes "0".
            PreviousAmount = Util.GetNumericAmountValue(TB.Text).ToString();
            CultureInfo NumberFormat = CultureInfo.CurrentUICulture;
            // A first 0 typed into an empty box goes straight to "PLN0.00" and the key is
            // swallowed.
            if (e.KeyChar == '0' && TB.TextLength == 0)
            {
                TB.Text = "PLN0.00";
                e.Handled = true;
                return;
            }

            #region Handle Backspace

            // Backspace drops the last minor-unit digit. For example, "1234" becomes "123", shown
            // as "PLN1.23". At zero the string stays "0", so this path never empties the box.
            if (e.KeyChar == BackSpace && PreviousAmount.Length > 0 && PreviousAmount != "0")
            {
                PreviousAmount = PreviousAmount.Substring(0, PreviousAmount.Length - 1);
            }
            #endregion

            #region Handle add Char
            // Digits are appended on the right, which shifts the amount left. For example, with
            // "PLN12.34" and key 5 the string becomes "12345". Once 8 digits are held, further
            // digits are ignored, but the text is still rewritten.
            if (char.IsNumber(e.KeyChar) && PreviousAmount.Length < MaxInput)
                PreviousAmount += e.KeyChar.ToString(NumberFormat);
            #endregion

            // Dividing by 100 restores the decimal point, so 12345 becomes 123.45.
            NewAmount = Util.GetNumericAmountValue(PreviousAmount) / 100;

            // N2 always gives two decimals and inserts the current culture's group separators, and
            // commas then become points. Under comma grouping, 1234.56 appears as "1.234.56".
            // GetNumericAmountValue removes these marks again on the next key.
            TB.Text = NewAmount.ToString("N2").Replace(',', '.');
            // The N2 text never contains PLN, so the prefix is put back after every reformat.
            if (!TB.Text.Contains("PLN"))
                TB.Text = "PLN" + TB.Text;

            // The caret is moved past the end of the text. Setting Handled stops the box from
            // inserting the typed key itself, so only the rebuilt text is shown.
            TB.SelectionStart = TB.Text.Length + 1;
            e.Handled = true;
        }
        /// <summary>
        /// These are the byte sizes and offsets of a received frame. A 4-byte size and a 2-byte
        /// version form the 6-byte header, a 2-byte child tag sits at offset 6, and the TLV begins
        /// at offset 8 with a 4-byte tag and a 4-byte length.
        /// </summary>
        private static byte PROTOCOL_MESSAGE_SIZE = 4;
        private static byte PROTOCOL_VERSION_SIZE = 2;
        private static byte PROTOCOL_TLV_TAG_SIZE = 4;
        private static byte PROTOCOL_TLV_LENGTH_SIZE = 4;
        private static byte PROTOCOL_HEADER_SIZE = 6;
        private static byte PROTOCOL_BEGIN_DATA_TLV = 8;
        /// <summary>
        /// TLVFieldUnpack unpacks only frames whose child tag equals DO_PRINTREQUEST_TAG.
        /// PROTOCOL_VERSION is the highest header version that ParseHeader accepts.
        /// </summary>
        private static short DO_PRINTREQUEST_TAG = 0x2100;
        private static int PROTOCOL_VERSION = 0x0200;

        /// <summary>
        /// Returns the first 4 bytes of Data as the frame's data size. Both fields are read with
        /// BitConverter, so they follow the machine's byte order. Data must hold at least 6 bytes,
        /// or Array.Copy throws.
        /// </summary>
        private static int ParseHeader(byte[] Data)
        {
            byte[] Message;
            byte[] Version;
            int Position = 0;

            Message = new byte[PROTOCOL_MESSAGE_SIZE];
            Version = new byte[PROTOCOL_VERSION_SIZE];

            Array.Copy(Data, Message, PROTOCOL_MESSAGE_SIZE);
            Position += PROTOCOL_MESSAGE_SIZE;

            Array.Copy(Data, Position, Version, 0, PROTOCOL_VERSION_SIZE);
            // A version above PROTOCOL_VERSION returns -1 in place of the size.
            if (BitConverter.ToInt16(Version, 0) > PROTOCOL_VERSION)
                return -1;

            return BitConverter.ToInt32(Message, 0);
        }
        /// <summary>
        /// Receive Buffer Strips
        /// </summary> 
        /// <param name="sourceBuf"></param>
        /// <param name="avail"></param>
        /// <param name="Tag"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        public static byte[] TLVFieldUnpack(byte[] sourceBuf, int avail, ref byte[] Tag, ref byte[] Length)
        {
            short TagChild;
            int pos, DataSize, Size;
            // Value is sized to avail and returned on every path. A rejected frame therefore comes
            // back as avail zero bytes, with Tag and Length untouched.
            byte[] Value = new byte[avail];

            if (avail >= PROTOCOL_HEADER_SIZE)
            {
                DataSize = ParseHeader(sourceBuf);

                // The size field must cover every byte after offset 8. For example, with DataSize
                // 20, avail must be exactly 28; a shorter or longer count is rejected.
                if (avail == (PROTOCOL_BEGIN_DATA_TLV + DataSize))
                {
                    // The 2-byte child tag at offset 6 must equal DO_PRINTREQUEST_TAG; other
                    // message types are not unpacked.
                    TagChild = BitConverter.ToInt16(sourceBuf, PROTOCOL_HEADER_SIZE);
                    if (TagChild == DO_PRINTREQUEST_TAG)
                    {
                        // At least a full 4-byte tag and a 4-byte length must follow offset 8.
                        if (DataSize >= (PROTOCOL_TLV_TAG_SIZE + PROTOCOL_TLV_LENGTH_SIZE))
                        {
                            pos = PROTOCOL_BEGIN_DATA_TLV;
                            Size = DataSize;

                            if (Size >= (PROTOCOL_TLV_TAG_SIZE + PROTOCOL_TLV_LENGTH_SIZE))
                            {
                                // Tag and Length are filled from offsets 8 and 12, so the caller
                                // must pass arrays of at least 4 bytes each.
                                Array.Copy(sourceBuf, pos, Tag, 0, PROTOCOL_TLV_TAG_SIZE);
                                pos += PROTOCOL_TLV_TAG_SIZE;
                                Array.Copy(sourceBuf, pos, Length, 0, PROTOCOL_TLV_LENGTH_SIZE);

                                pos += PROTOCOL_TLV_LENGTH_SIZE;
                                Size = Size - (PROTOCOL_TLV_TAG_SIZE + PROTOCOL_TLV_LENGTH_SIZE);

                                // A zero length field leaves Value all zero. Otherwise the copy
                                // size comes from avail, not from the length field. For example,
                                // with avail 28 and pos 16, 12 bytes go to the start of Value and
                                // its last 16 bytes stay zero.
                                if (BitConverter.ToInt32(Length, 0) != 0)
                                {
                                    Array.Copy(sourceBuf, pos, Value, 0, (avail - pos));
                                }
                            }
                        }
                    }
                }
            }

            return Value;
        }
    }
    #endregion

}
