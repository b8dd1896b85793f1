/*
 * Writes logs of the frames sent to and received from the terminal. Zapisz turns bytes into a
 * single timestamped line in a log file, but only if that file already exists. It skips empty text
 * and text identical to the previous entry. Zapiszs feeds strings into the same path, and errors
 * are kept in StatusOstOperacji instead of being thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Terminal_POLCARD_Platnosc
{
    class Zapis
    {
        public string StatusOstOperacji = "";
        public Zapis()
        {

        }

        /// <summary>
        /// ASCII-encodes the string and logs it through Zapisz; any exception is ignored.
        /// </summary>
        public void Zapiszs(string s)
        {
            try
            {
                var data = Encoding.ASCII.GetBytes(s);
                Zapisz(data);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Appends one line to a separate log file, opening and closing the writer on each call.
        /// </summary>
        private void log2(string s)
        {
            StreamWriter writer = new StreamWriter("C:\\TALTAVIOPinPad\\log2.txt", true);
            writer.WriteLine(s);
            writer.Flush();
            writer.Close();
        }
        /// <summary>
        /// Last text written; a repeated frame, such as the same send logged twice, produces no
        /// second line.
        /// </summary>
        string appendText_last = "!!!!";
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
        /// Cuts the decoded text at the first zero byte from index 2 onward; the search skips index
        /// 0, which holds the 0x00 header byte of every frame. It then prefixes the two header
        /// bytes in hex, so a frame starting 00 09 is logged as "0009 " followed by the text.
        /// </summary>
        public void Zapisz(byte[] dane)
        {
            try
            {
                StatusOstOperacji = "";
                string uzyskane = (Encoding.ASCII.GetString(dane)).Trim();
                for (int i = 2; i < dane.Length; i++)
                {
                    if (dane[i] == 0)
                    {
                        uzyskane = (uzyskane.Substring(0, i));
                        break;
                    }
                }
                if (uzyskane.Length>2)
                uzyskane = ToHexString(uzyskane.Substring(0, 1)) + ToHexString(uzyskane.Substring(1, 1)) +" "+ uzyskane;

                    // Logging is switched on by creating the log file; if it does not exist,
                    // nothing is written and no error is recorded.
                    if (!uzyskane.Trim().Equals("") && !uzyskane.Trim().Equals(appendText_last) && File.Exists("C:\\TALTAVIOPinPad\\logiPolcard.txt"))
                    {
                        File.AppendAllText("C:\\TALTAVIOPinPad\\logiPolcard.txt", DateTime.Now.ToString() + " " + uzyskane + Environment.NewLine);
                        appendText_last = uzyskane.Trim();
                    }
            }
            catch (Exception ex)
            {
                StatusOstOperacji = "Błąd:" + ex.Message;
            }
            finally
            {
            }
        }
    }
}
