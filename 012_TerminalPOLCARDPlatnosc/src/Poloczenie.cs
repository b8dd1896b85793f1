/*
 * Talks to a payment terminal over one TCP socket, using frames that start with a two-byte header
 * and carry '|' (0x7C) separated ASCII fields. The constructor stores the amounts, the address and
 * the protocol fields. Polacz connects and exchanges a handshake, and TransakcjaKarta then sends
 * the payment request on the same socket. Czekaj starts an asynchronous receive and waits up to
 * one second, and GetStatus parses the received buffer into a status text, setting
 * receiveCompleted once the outcome is final. Every frame sent or received is passed to Zapis for
 * logging, and errors are caught into StatusOstOperacji instead of being thrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;

namespace Terminal_POLCARD_Platnosc
{
    /// <summary>
    /// Each instance owns one socket and one receive buffer, so it serves a single terminal
    /// session. Text, which GetStatus and InitializeComponent assign, is inherited from the base
    /// class.
    /// </summary>
    class Poloczenie : la_kod_aut
    {
        private string ip_plik;
        private int port;
        private string kwota_plik;
        private string kwota_plik_cash_back;
        private string kwota_plik_do_zwrotu_na_karte;
        private string tlv_wersja;
        private string tlv_datawersji;
        private string tlv_resptype;
        /// <summary>
        /// Current status text returned by GetStatus. GetStatus resets it to this waiting text at
        /// the start of every parse.
        /// </summary>
        private string status = "Czekam na autoryzację";
        /// <summary>
        /// Counts the wrong-PIN messages seen by GetStatus; nothing in this class reads it.
        /// </summary>
        private int Pin_bledny = 0;
        private Zapis zapis;
        /// <summary>
        /// IPv4 TCP socket created with the object. The disconnect branch of the receive callback
        /// disposes it and sets it to null, after which every later socket call throws and the
        /// error ends up in StatusOstOperacji.
        /// </summary>
        private Socket clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
        /// <summary>
        /// Shared by the synchronous receives, the asynchronous receive and GetStatus; a reply
        /// longer than 4000 bytes does not fit.
        /// </summary>
        private byte[] recBuffer = new byte[4000];
        /// <summary>
        /// Running total for the asynchronous receives; Receive_Continue uses it as the write
        /// offset into recBuffer.
        /// </summary>
        private int bytesReceived = 0;
        /// <summary>
        /// Slot 0 receives the decoded handshake reply from Polacz and slot 1 receives the outcome
        /// from GetStatus; the other slots stay null.
        /// </summary>
        private string[] Dane_Transakcji = new string[20];
        private byte[] sendBuffer;
        public string StatusOstOperacji = "";
        /// <summary>
        /// Set by GetStatus and by the receive callback; Czekaj stops waiting as soon as it is
        /// true.
        /// </summary>
        public bool receiveCompleted;
        /// <summary>
        /// Previous decoded buffer text; the receive callback compares against it to detect two
        /// identical reads in a row.
        /// </summary>
        private string tem = "początek";
        #region Konstruktor
        /// <summary>
        /// Amounts arrive as display strings; an empty cashback or refund string means that variant
        /// is not requested. Nothing is validated here.
        /// </summary>
        public Poloczenie(string kwota, string kwota_cashback,  string IP, string kwota_do_zwrotu_na_karte, int port_, string wersja, string datawersji, string resptype
)
        {
            ip_plik = IP;
            port = port_;
            kwota_plik = kwota;
            kwota_plik_cash_back = kwota_cashback;
            kwota_plik_do_zwrotu_na_karte = kwota_do_zwrotu_na_karte;
            tlv_wersja = wersja;
            tlv_datawersji = datawersji;
            tlv_resptype = resptype;
            zapis = new Zapis();
        }
        #endregion
        #region Metody
        /// <summary>
        /// Writes each character's code as at least two hex digits and then upper-cases the result,
        /// so "AB" gives "4142". A code above 0xFF produces more than two digits.
        /// </summary>
        public string ToHexString(string str)
        {
            var sb = new StringBuilder();
            foreach (var t in str)
            {
                sb.Append(Convert.ToInt32(t).ToString("x2"));
            }
            return sb.ToString().ToUpper();
        }

        /// <summary>
        /// Builds a tag-length-value string: tag, then the byte count of the value as 4 hex digits,
        /// then the value in hex. For example, ("1C10", "AB") gives "1C10" + "0002" + "4142".
        /// </summary>
        private string addtlv(string t, string v)
        {
            string aa = ToHexString(v);
           string len = ((aa.Length / 2).ToString("X"));
            return t + setlen(len, 4) + aa;
        }
        /// <summary>
        /// Returns a new array with newByte placed in front of the copied input.
        /// </summary>
        public byte[] AddByteToArray(byte[] bArray, byte newByte)
        {
            byte[] newArray = new byte[bArray.Length + 1];
            bArray.CopyTo(newArray, 1);
            newArray[0] = newByte;
            return newArray;
        }
        /// <summary>
        /// Grows dst by resizing and copies src onto its end, so each call reallocates the whole
        /// array.
        /// </summary>
        public void AppendSpecifiedBytes(ref byte[] dst, byte[] src)
        {
            int offset = dst.Length;
            Array.Resize(ref dst, dst.Length + src.Length);
            for (int i = 0; i < src.Length; i++) dst[offset++] = src[i];
        }
        public void AppendSpecifiedByte(ref byte[] dst, byte src)
        {
            Array.Resize(ref dst, dst.Length + 1);
            dst[dst.Length - 1] = src;
        }
        public string Polacz()
        {
            string output = "OK";
            try
            {
                StatusOstOperacji = "";
                if (!tlv_resptype.Equals("1") && !tlv_resptype.Equals("2") && !tlv_resptype.Equals("3") && !tlv_resptype.Equals("4"))
                {
                    tlv_resptype = "1";
                }
                tlv_resptype = "1";
                // Byte 0 is always 0x00, and byte 1 is a placeholder that is overwritten with the
                // real length once the frame is complete.
                sendBuffer = new byte[] { 0x00, 0x0F };
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes("2841111"));
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes("0"));
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes(tlv_resptype));
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                // The TLV block is carried as a hex text field, preceded by its length field.
                string t10 = addtlv("1C10", "TALTAVIO");
                string t11 = addtlv("1C11", tlv_wersja);
                string t12 = addtlv("1C12", "2019/09/19 12:43:00");
                string t19 = addtlv("1C19", "0047401");
                string tlv = t10 + t11 + t12 + t19;
                // Unlike the lengths inside each TLV, this is the decimal count of hex characters,
                // padded to 4 digits.
                string len = tlv.Length.ToString();
                AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes(setlen(len,4)));
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes(tlv));
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                // Header byte 1 holds the number of bytes after the two-byte header. Frames with
                // more than 255 such bytes make Convert.ToByte throw OverflowException, which the
                // catch turns into "błąd".
                sendBuffer[1] = Convert.ToByte(sendBuffer.Length - 2);
                zapis.Zapisz(sendBuffer);
                clear_recBuffer();
                // The other command methods send on this connected socket, so they must run after
                // Polacz; otherwise Send throws and the error is stored in StatusOstOperacji.
                clientSocket.Connect(ip_plik, port);
                clientSocket.Send(sendBuffer);
                zapis.Zapisz(sendBuffer);
                clear_recBuffer();
                // A single blocking Receive: it waits for the first data and keeps only what that
                // one read delivers.
                clientSocket.Receive(recBuffer);
                zapis.Zapisz(recBuffer);
                // Slot 0 keeps the decoded handshake reply for Zwroc_Dane.
                Dane_Transakcji[0] = ASCII(recBuffer);
            }
            catch (Exception ex)
            {
                output = "błąd";
                StatusOstOperacji = "Błąd:" + ex.Message;
            }
            finally
            {
            }
            return output;
        }
        #region Ecr_Get_Last_Transaction
        /// <summary>
        /// Sends a single-field command on the already connected socket and reads one reply into
        /// recBuffer; the caller reads the result from recBuffer through GetStatus.
        /// </summary>
        public void ecr_get_last_transaction()
        {
            StatusOstOperacji = "";
            try
            {
                sendBuffer = new byte[] { 0x00, 0x2E };
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes("2811211"));
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                // For the frame 00, 2E, 7C, seven digits, 7C (11 bytes), header byte 1 becomes 9.
                sendBuffer[1] = Convert.ToByte(sendBuffer.Length - 2);
                clientSocket.Send(sendBuffer);
                zapis.Zapisz(sendBuffer);
                clear_recBuffer();
                clientSocket.Receive(recBuffer);
                zapis.Zapisz(recBuffer);
            }
            catch (Exception ex)
            {
                StatusOstOperacji = "Błąd:" + ex.Message;
            }
            finally
            {
            }
        }
        #endregion
        #region Cutoff
        /// <summary>
        /// Same single-field exchange as ecr_get_last_transaction, with a different command code.
        /// </summary>
        public void ecr_cutoff_report_start()
        {
            StatusOstOperacji = "";
            try
            {
                sendBuffer = new byte[] { 0x00, 0x2E };
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes("2881211"));
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                sendBuffer[1] = Convert.ToByte(sendBuffer.Length - 2);
                clientSocket.Send(sendBuffer);
                zapis.Zapisz(sendBuffer);
                clear_recBuffer();
                clientSocket.Receive(recBuffer);
                zapis.Zapisz(recBuffer);
            }
            catch (Exception ex)
            {
                StatusOstOperacji = "Błąd:" + ex.Message;
            }
            finally
            {
            }
        }
        /// <summary>
        /// Same exchange pattern as ecr_cutoff_report_start, with another command code; the reply
        /// is left in recBuffer.
        /// </summary>
        public void ecr_cutoff_start()
        {
            StatusOstOperacji = "";
            try
            {
                sendBuffer = new byte[] { 0x00, 0x2E };
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes("2881111"));
                AppendSpecifiedByte(ref sendBuffer, 0x7C);
                sendBuffer[1] = Convert.ToByte(sendBuffer.Length - 2);
                clientSocket.Send(sendBuffer);
                zapis.Zapisz(sendBuffer);
                clear_recBuffer();
                clientSocket.Receive(recBuffer);
                zapis.Zapisz(recBuffer);
            }
            catch (Exception ex)
            {
                StatusOstOperacji = "Błąd:" + ex.Message;
            }
            finally
            {
            }
        }
        #endregion
        #region operacje do transakcji kardowej
        /// <summary>
        /// Builds the payment frame from the stored amounts and only sends it; the terminal's
        /// replies are read afterwards through Czekaj and GetStatus.
        /// </summary>
        public void TransakcjaKarta()
        {
            StatusOstOperacji = "";
            try
            {
                // Removes commas and the currency text, so "12,50PLN" becomes "1250", which setlen
                // pads to "000000001250". Any other character, such as a space, stays in the
                // field.
                kwota_plik = kwota_plik.Replace(",", "");
                kwota_plik = kwota_plik.Replace("PLN", "");
                // Cashback sale: the type field is "09", and the purchase amount and the cashback
                // amount follow as two 12-digit fields.
                if (kwota_plik_cash_back!="")
                {
                    kwota_plik_cash_back = kwota_plik_cash_back.Replace(",", "");
                    kwota_plik_cash_back = kwota_plik_cash_back.Replace("PLN", "");
                    sendBuffer = new byte[] { 0x00, 0x0F };
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes("2811111"));
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes(setlen("9", 2)));
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    // An empty string padded to 3 gives "000".
                    AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes(setlen("", 3)));
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes(setlen(kwota_plik, 12)));
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes(setlen(kwota_plik_cash_back, 12)));
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    sendBuffer[1] = Convert.ToByte(sendBuffer.Length - 2);
                }
                // Refund: type "20" with a single amount. Because this branch runs after the
                // cashback branch, it replaces that frame when both amounts are set. It also
                // changes status, which GetStatus uses to word an accepted result.
                if (kwota_plik_do_zwrotu_na_karte != "" )
                {
                    kwota_plik_do_zwrotu_na_karte = kwota_plik_do_zwrotu_na_karte.Replace(",", "");
                    kwota_plik_do_zwrotu_na_karte = kwota_plik_do_zwrotu_na_karte.Replace("PLN", "");
                    status = "Zwrot na kartę";
                    sendBuffer = new byte[] { 0x00, 0x0F };
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes("2811111"));
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes(setlen("20", 2)));
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes(setlen("",3)));
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes(setlen(kwota_plik_do_zwrotu_na_karte, 12)));
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    sendBuffer[1] = Convert.ToByte(sendBuffer.Length - 2);
                }
                // Plain sale with type "00", used only when neither cashback nor refund is given.
                if (kwota_plik_cash_back == "" && kwota_plik_do_zwrotu_na_karte == "")
                {
                    sendBuffer = new byte[] { 0x00, 0x0F };
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes("2811111"));
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes(setlen("0", 2)));
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes(setlen("", 3)));
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    AppendSpecifiedBytes(ref sendBuffer, Encoding.ASCII.GetBytes(setlen(kwota_plik, 12)));
                    AppendSpecifiedByte(ref sendBuffer, 0x7C);
                    sendBuffer[1] = Convert.ToByte(sendBuffer.Length - 2);
                }
                // If the amount strings are null, the earlier Replace calls throw before this line
                // and nothing is sent.
                clientSocket.Send(sendBuffer);
                zapis.Zapisz(sendBuffer);
            }
            catch (Exception ex)
            {
                StatusOstOperacji = "Błąd:" + ex.Message;
            }
            finally
            {
            }
        }
        /// <summary>
        /// Waits for a terminal reply without blocking the UI thread. It returns after one second
        /// or when receiveCompleted is set, whichever comes first, and returns at once if the flag
        /// is already true.
        /// </summary>
        public void Czekaj()
        {
            StatusOstOperacji = "";
            try
            {
                SocketAsyncEventArgs ev = new SocketAsyncEventArgs();
                // Zeroing the buffer first means any text left after the NUL-stripping in ASCII
                // comes from this reply only.
                clear_recBuffer();
                ev.SetBuffer(recBuffer, 0, recBuffer.Length);
                ev.Completed += socket_receiveCompleted_Completed;
                // Completion runs socket_receiveCompleted_Completed. If ReceiveAsync completes
                // synchronously it returns false and the Completed event is not raised, so the
                // callback does not run for that read.
                clientSocket.ReceiveAsync(ev);

                double timeoutSec = 1;
                var sw = new System.Diagnostics.Stopwatch();
                sw.Start();
                // Application.DoEvents keeps processing window messages while the loop spins on
                // the CPU.
                while (sw.Elapsed.TotalSeconds < timeoutSec && !receiveCompleted)
                {
                    Application.DoEvents(); // this must be used for single threaded; multithreaded need lock/semaphore
                }
                sw.Stop();
            }
            catch (Exception ex)
            {
                StatusOstOperacji = "Błąd:" + ex.Message;
            }
            finally
            {
            }
        }
        /// <summary>
        /// Runs the action, then waits the interval, until the token is cancelled. An action that
        /// throws ends the loop with that exception. When the token is already cancelled, the
        /// action still runs once before the delay is cancelled.
        /// </summary>
        public static async Task RepeatActionEvery(Action action, TimeSpan interval, CancellationToken cancellationToken)
        {
            while (true)
            {
                action();

                Task task = Task.Delay(interval, cancellationToken);

                try
                {
                    await task;
                }
                catch (TaskCanceledException)
                {
                    // Cancellation during the wait is the normal way out of the loop, not an
                    // error.
                    break;
                }
            }
        }
        /// <summary>
        /// Decides whether an asynchronous receive has finished. A read of zero bytes with nothing
        /// received before is treated as a disconnect. A full buffer ends the wait, and so do two
        /// consecutive reads whose decoded text is identical.
        /// </summary>
        private void socket_receiveCompleted_Completed(object sender, SocketAsyncEventArgs e)
        {
            try
            {
                bytesReceived += e.BytesTransferred;
                // Because bytesReceived only grows, this branch can fire only while no data has
                // arrived since the object was created.
                if (e.BytesTransferred == 0 && bytesReceived == 0)
                {
                    clientSocket.Dispose();
                    clientSocket = null;
                    receiveCompleted = true;
                    // The exception is swallowed by the empty catch below; its only effect is to
                    // skip the rest of the method.
                    throw new Exception("Server Disconnected");
                }
                // tem starts with a text that no decoded reply matches, so a single read never
                // sets the flag through this comparison alone.
                if (bytesReceived != recBuffer.Length)
                {
                    var ob = ASCII(recBuffer);
                    if (ob == tem)
                    {
                        receiveCompleted = true;
                    }
                    tem = ob;
                }
                else
                {
                    receiveCompleted = true;
                }
            }
            catch
            {

            }
        }
        public void Dane_do_bufora()
        {

        }
        /// <summary>
        /// Parses recBuffer into a status string. Decoding drops the two header bytes, so the text
        /// begins with '|'. After removing spaces and splitting on '|', field 0 is empty, field 1
        /// is the message code and the result data follow. Final outcomes set receiveCompleted and
        /// usually Dane_Transakcji[1]; progress codes keep the waiting text.
        /// </summary>
        public string GetStatus()
        {
            // x records the last step reached, so the error status in the catch shows where
            // parsing failed.
            var x = 0;
            string bufor_out_str = "";
            try
            {
                x = 1;
                bufor_out_str = ASCII(recBuffer);
                x = 2;
                zapis.Zapisz(recBuffer);
                x = 3;
                bufor_out_str = bufor_out_str.Replace(" ", "");
                x = 4;
                string[] danewiad = bufor_out_str.Split('|');
                x = 5;
                // Resetting here means the two codes that append field 3 below always produce the
                // waiting text followed by a space and that field.
                status = "Czekam na autoryzację";
                x = 6;
                string kod_dan = "";
                x = 7;
                kod_dan = danewiad[1].ToUpper();
                x = 8;
                switch (kod_dan)
                {
                    // Transaction result frame: field 4 holds the result code.
                    case "2810000":
                        var kod_wyniku = danewiad[4].ToUpper();
                        switch (kod_wyniku)
                        {
                            // Approved. A refund stores "Błąd" in Dane_Transakcji[1]; a sale
                            // stores the whole upper-cased reply.
                            case "0000": 
                                if (kwota_plik_do_zwrotu_na_karte != "")
                                {
                                    status = "Zwrot na kartę zakceptowany";
                                    Dane_Transakcji[1] = "Błąd";
                                    receiveCompleted = true;
                                }
                                else
                                {
                                    status = "Transakcja zakceptowana";
                                    Dane_Transakcji[1] = bufor_out_str.ToUpper();
                                    receiveCompleted = true;
                                }

                                break;
                            // Listed decline codes put the code into the status, for example
                            // "Odmowa(4402)".
                            case "1000":
                            case "4400":
                            case "4401":
                            case "4402":
                            case "4403":
                            case "4408":
                            case "4409":
                            case "4410":
                            case "4411":
                            case "4500":
                            case "4502":
                            case "4600":
                            case "4601":
                                status = "Odmowa(" + kod_wyniku + ")";
                                Dane_Transakcji[1] = "Błąd";
                                receiveCompleted = true;
                                break;
                            // Cancelled: the status is final, but Dane_Transakcji[1] is left as it
                            // was. Result codes not listed in this switch change nothing, so the
                            // status stays the waiting text.
                            case "4407":
                                status = "Transakcja została anulowana";
                                receiveCompleted = true;
                                break;
                        }
                        break;
                    case "2881211":
                        status = "Czekam na autoryzację";
                        break;
                    case "2880400":
                        status = "Czekam na autoryzację";
                        break; 
                    case "2830110":
                        status = "Czekam na autoryzację";
                        break;
                    case "2881111": 
                        status = "Czekam na autoryzację";
                        break;
                    case "2880300":
                        status = "Czekam na autoryzację";
                        break;
                    case "2840000":
                        status = "Czekam na autoryzację";
                        break;
                    case "2820110":
                        status = "Czekam na autoryzację";
                        break;
                    // Field 3 is appended to the waiting text, for example "Czekam na autoryzację
                    // X" for a field 3 of "x".
                    case "2821000":
                        status = status + " " + danewiad[3].ToUpper();
                        break;
                    case "2841011": 
                        status = "Czekam na autoryzację";
                        break; 
                    case "2820010":
                        status = status + " " + danewiad[3].ToUpper();
                        break;
                    case "2811011":
                        status = "Czekam na autoryzację";
                        break;
                    case "2811111":     
                        status = "Czekam na autoryzację";
                        break; 
                    case "2821211":
                        status = "Czekam na autoryzację";
                        break; 
                    case "2820200":
                        status = "Czekam na autoryzację";
                        break;
                    case "2820300":
                        status = "Czekam na autoryzację";
                        break;
                    case "2821311":
                        status = "Czekam na autoryzację";
                        break;
                    case "2830010":
                        status = "Nastąpił błąd podczas realizacji transakcji:" + kod_dan;
                        Dane_Transakcji[1] = "Błąd";
                        receiveCompleted = true;
                        break;
                    // Text messages are matched after spaces are removed and the text is
                    // upper-cased, so a label must be written here in that form.
                    case "ODMOWA":
                        status = "Odmowa";
                        Dane_Transakcji[1] = "Błąd";
                        receiveCompleted = true;
                        break;
                    case "ZADZWONPOLCARD+48225153000":
                        status = "Zadzwoń do Polcard";
                        Dane_Transakcji[1] = "Błąd";
                        receiveCompleted = true;
                        break;
                    case "ZGODAKODAUT":
                        status = "Transakcja zakceptowana";
                        // For this message, field 2 becomes the stored transaction data.
                        Dane_Transakcji[1] = danewiad[2].ToUpper();
                        receiveCompleted = true;
                        break;
                    case "BLENDYODCZYTKARTY!":
                        status = "Błędny odczyt karty";
                        receiveCompleted = true;
                        break;
                    case "ZATRZYMACKARTE":
                        status = "Zatrzymać kartę!";
                        receiveCompleted = true;
                        break;
                    case "AUTORYZACJANIEMOZLIWA":
                        status = "Autoryzacja niemożliwa";
                        receiveCompleted = true;
                        break;
                    // Counts the event and shows it in the window title; the status stays the
                    // waiting text and receiveCompleted is not set.
                    case "NIEPOPRAWNYPIN":
                        Pin_bledny++;
                        Text = "Niepoprawny Pin";
                        break;
                    default:
                        status = "Czekam na autoryzację";
                        break;
                }
            }
            catch
            {
                // Returns the waiting text together with step x and the space-free reply text.
                status = "Czekam na autoryzację - błędne komunikaty (" + x + "):" + bufor_out_str;
            }
            return status;
        }
        /// <summary>
        /// Starts another asynchronous receive that continues filling recBuffer after the bytes
        /// already received, using the same completion callback.
        /// </summary>
        private void Receive_Continue()
        {
            SocketAsyncEventArgs ev = new SocketAsyncEventArgs();
            try
            {
                ev.SetBuffer(recBuffer, bytesReceived, recBuffer.Length - bytesReceived);
                ev.Completed += socket_receiveCompleted_Completed;
                clientSocket.ReceiveAsync(ev);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Connects and performs one fixed request. Header byte 1 is 0x09 because nine bytes follow
        /// the header. The reply stays in recBuffer for GetStatus.
        /// </summary>
        public void Zapytanie()
        {
            clientSocket.Connect(ip_plik, port);
            sendBuffer = new byte[] { 0x00, 0x09, 0x7C,0x32, 0x38, 0x32, 0x31, 0x33, 0x31, 0x31,0x7C, };
            clientSocket.Send(sendBuffer);
            clear_recBuffer();
            clientSocket.Receive(recBuffer);
            ASCII(recBuffer);
        }
        /// <summary>
        /// Returns the internal array itself, so changes made by the caller show up in this object.
        /// </summary>
        public string[] Zwroc_Dane()
        {
            return Dane_Transakcji;
        }
        /// <summary>
        /// Left-pads s with '0' up to length l, so ("9", 2) gives "09" and ("", 3) gives "000". A
        /// string already at length l or longer is returned unchanged, without truncation.
        /// </summary>
        private string setlen(string s, int l)
        {
            for (int i = 0; i < l; i++)
            {
                if (s.Length < l)
                {
                    s = "0" + s;
                }
            }
            return s;
        }
        /// <summary>
        /// Zeroing matters because both ASCII and Zapis treat zero bytes as the end of the data.
        /// </summary>
        private void clear_recBuffer()
        {
            for (int i = 0; i < recBuffer.Length; i++)
            {
                recBuffer[i] = 0;
            }
        }
        /// <summary>
        /// Maps each byte of the receive buffer to the char with the same code, removes the two
        /// header characters, strips NULs and deletes the literal fragment "|2840000|0|||" wherever
        /// it appears.
        /// </summary>
        private string ASCII(byte[] b1)
        {
            int[] iArray = new int[b1.Length];
            for (int i = 0; i < recBuffer.Length; i++)
                iArray[i] = recBuffer[i];
            char[] ArraAS = iArray.Select(x => (char)x).ToArray();
            var text = new string(ArraAS);
            return text.Remove(0, 2).Replace("\0","").Replace("|2840000|0|||","");
        }
        /// <summary>
        /// Same byte-to-char mapping as ASCII, but the header bytes and NULs are kept.
        /// </summary>
        private string WYS_ASCII(byte[] b1)
        {
            int[] iArray = new int[b1.Length];
            for (int i = 0; i < recBuffer.Length; i++)
                iArray[i] = recBuffer[i];
            char[] ArraAS = iArray.Select(x => (char)x).ToArray();
            var text = new string(ArraAS);
            return text;
        }
        #endregion
        #region Designer
        /// <summary>
        /// Designer-style setup of size, window title and the Load handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Poloczenie
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            ClientSize = new System.Drawing.Size(468, 409);
            Name = "Poloczenie";
            Text = "Brak połączenia";
            Load += new System.EventHandler(Poloczenie_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void Poloczenie_Load(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
