/*
 * Sends one email described by a numbered job file in the TEMP\AXEL folder and leaves the outcome
 * in files next to it, so another process can pick the result up. Main reads mail<nr>.txt as
 * Windows-1250: the first 19 lines are settings in a fixed order, and every later line is part of
 * the body. It then hands everything to Send, which builds and sends the message over SMTP and
 * returns an empty string on success or the exception text on failure. Main turns that result into
 * a fresh mail<nr>.out file. A missing job file or an exception in Main is appended to
 * mail<nr>.log instead. While a mail.dbg file exists, the program waits for Enter at several
 * points.
 */
using System;

namespace MailsC
{
    class Program
    {
        static void Main(string[] args)
        {
            int i =0;
            string folder="";
            string nr="";
            string pierwszaLinia="";
            string smtpuser="";
            string smtppass="";
            int smtpport=0;
            string smtphost="";
            string odkogo="";
            string dokogo="";
            string Temat="";
            string tekst = "";

            string NIP = "";
            string Plik = "";
            bool ssl = false;
            bool utf = false;
            bool html = false;
            string dw = "";
            string udw = "";

            string deliveryNotificationOptions_ = "";
            string priority_ = "";

            string replyTo_ = "";
            string sender_ = "";

            try
            {
                string wynik = "";
                // With no command-line argument, args[0] throws and nr stays empty, so the files
                // become mail.txt, mail.out and mail.log; with argument 7 they become mail7.txt,
                // mail7.out and mail7.log.
                try
                {   nr = args[0];
                }
                catch(Exception ex)
                {   nr = "";
                }
                // If TEMP is unset, GetEnvironmentVariable returns null and the concatenation
                // gives just "\AXEL\".
                folder = Environment.GetEnvironmentVariable("TEMP") + @"\AXEL\";
                Console.WriteLine(folder);

                // The debug pause blocks on Console.ReadLine until Enter is pressed, so the
                // console output can be read before anything is sent.
                if (System.IO.File.Exists(folder + "mail.dbg"))
                { Console.ReadLine();
                }

                // The result file is opened later with AppendText, so an old .out from an earlier
                // run with the same number is deleted first; otherwise the new result would be
                // added below the stale one.
                if (System.IO.File.Exists(folder + "mail" + nr + ".out"))
                { System.IO.File.Delete(folder + "mail" + nr + ".out");
                }

                if (System.IO.File.Exists(folder + "mail" + nr + ".txt"))
                {
                    System.IO.StreamReader file = new System.IO.StreamReader(@folder + "mail" + nr + ".txt", System.Text.Encoding.GetEncoding("Windows-1250"));
                    using (file)
                    while (file.Peek() >= 0)
                    {
                        // i is incremented before the read, so it holds the 1-based number of the
                        // line just read and selects the field in the switch.
                        i++;
                        string text = file.ReadLine();
                        switch (i)
                        {
                            case 1: pierwszaLinia = text;
                                Console.WriteLine(text);
                                break;

                            case 2: smtpuser = text;
                                Console.WriteLine(text);
                                break;

                            case 3: smtppass = text;
                                break;

                            // int.Parse throws on an empty or non-numeric port line. The job file
                            // is closed, the outer catch writes the error to the .log file, and no
                            // .out file is written.
                            case 4: smtpport = int.Parse(text);
                                Console.WriteLine(text);
                                break;

                            case 5: smtphost = text;
                                Console.WriteLine(text);
                                break;
                            case 6: odkogo = text;
                                Console.WriteLine(text);
                                break;

                            case 7: dokogo = text;
                                Console.WriteLine(text);
                                break;

                            case 8: Temat = text;
                                Console.WriteLine(text);
                                break;

                            case 9: NIP = text;
                                Console.WriteLine(text);
                                break;

                            case 10: Plik = text;
                                Console.WriteLine(text);
                                break;

                            // Only the exact text "1" turns SSL on; "true", " 1" or an empty line
                            // leave it off.
                            case 11: ssl = text.Equals("1");
                                Console.WriteLine(text);
                                break;

                            case 12: html = text == "1";
                                Console.WriteLine(text);
                                break;

                            // The comparison ignores case, so "utf-8" also works; any other value
                            // leaves the default subject and body encodings in place.
                            case 13: utf = text.ToUpper().Equals("UTF-8");
                                Console.WriteLine(text);
                                break;

                            case 14: dw = text;
                                Console.WriteLine(text);
                                break;

                            case 15: udw = text;
                                Console.WriteLine(text);
                                break;


                            case 16: deliveryNotificationOptions_ = text;
                                Console.WriteLine(text);
                                break;

                            case 17: priority_ = text;
                                Console.WriteLine(text);
                                break;


                            case 18: replyTo_ = text;
                                Console.WriteLine(text);
                                break;

                            case 19: sender_ = text;
                                Console.WriteLine(text);
                                break;

                            default: tekst = tekst + text + "\r\n";
                                Console.WriteLine(text);
                                break;

                        }
                    }
                    file.Close();

                    // An empty job file still reaches this call with empty settings; Send then
                    // fails while building the From address and returns the error text instead of
                    // throwing.
                    wynik = Send(smtpuser, smtppass, smtpport, smtphost, odkogo, dokogo, Temat, tekst, NIP, Plik, ssl, html, utf, dw, udw, deliveryNotificationOptions_, priority_, replyTo_, sender_);
                    Console.WriteLine("ok:" + wynik);
                    // An empty result means Send succeeded, and the .out file then holds a single
                    // empty line.
                    if (wynik=="")
                    { using (System.IO.StreamWriter fileo = System.IO.File.AppendText(folder + @"mail" + nr + ".out"))
                        {   fileo.WriteLine("");
                    }
                    }
                    else
                    { 

                    if (System.IO.File.Exists(folder + "mail.dbg"))
                    { Console.ReadLine();
                        }
                     // On failure the .out file holds a fixed prefix followed by the full
                     // exception text returned by Send.
                     using (System.IO.StreamWriter fileo = System.IO.File.AppendText(folder + @"mail" + nr + ".out"))
                        {   fileo.WriteLine("bB\x0005d:" + wynik);
                    }
                }
                }
                else
                {
                   // When the job file is missing, no .out file is written; only a timestamped
                   // line goes to the .log file.
                   wynik = "brak pliku:"+folder+@"mail"+ nr + ".txt";
                    Console.WriteLine(wynik);
                    using (System.IO.StreamWriter file = System.IO.File.AppendText(folder + @"mail" + nr + ".log"))
                    { file.WriteLine(DateTime.Now.ToString() + " " + wynik);
                    }
                    if (System.IO.File.Exists(folder + "mail.dbg"))
                    { Console.ReadLine();
                        }
                }


            }
            catch (Exception ex)
            {
                // Reaching here means Main itself failed, for example on an unparsable port line
                // or a file access error, so no .out file is written for this run.
                string wynik = "Bład:" + ex.ToString();
                Console.WriteLine(wynik);

                using (System.IO.StreamWriter file = System.IO.File.AppendText(folder + @"mail" + nr + ".log"))
                { file.WriteLine(DateTime.Now.ToString() + " " + wynik);
                }
                if (System.IO.File.Exists(folder + "mail.dbg"))
                    { Console.ReadLine();
                        }
            }
        }

        /// <summary>
        /// Returns "" on success or the exception's ToString text on any failure. Every exception
        /// raised while building or sending the message is caught here, so Main only sees strings.
        /// </summary>
        private static string Send(string smtpuser,string smtppass,int smtpport,string smtphost,string odkogo,string dokogo,string Temat,string Body,string NIP,string Plik,bool ssl,bool html,bool utf,string dw,string udw, String deliveryNotificationOptions_, String priority_, String replyTo_, String sender_)
        {
            try
            {
                System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient();
                System.Net.Mail.MailMessage message1 = new System.Net.Mail.MailMessage();
                System.Net.NetworkCredential credential = new System.Net.NetworkCredential(smtpuser, smtppass);

           

            message1.From = new System.Net.Mail.MailAddress(odkogo);

            Console.WriteLine("from:" +odkogo);
            // Recipient lists are separated by semicolons, and empty entries are skipped;
            // "a@x;;b@y;" splits into "a@x", "", "b@y", "" and adds two To addresses. Spaces
            // around an address are not removed.
            string[] to = dokogo.Split(new string[] { ";" }, StringSplitOptions.None);
            for (long z = 0; z < to.Length; z++)
            {
                if (to[z] != "")
                {
                    Console.WriteLine("mail:" + to[z]);
                    message1.To.Add(to[z]);
                }
            }

            // CC and BCC lists follow the same semicolon rule as the To list.
            string[] dwn = dw.Split(new string[] { ";" }, StringSplitOptions.None);
            for (long z = 0; z < dwn.Length; z++)
            {
                if (dwn[z] != "")
                {
                    Console.WriteLine("mail dw:" + dwn[z]);
                    message1.CC.Add(dwn[z]);
                }
            }
            string[] udwn = udw.Split(new string[] { ";" }, StringSplitOptions.None);
            for (long z = 0; z < udwn.Length; z++)
            {
                if (udwn[z] != "")
                {
                    Console.WriteLine("mail udw:" + udwn[z]);
                    message1.Bcc.Add(udwn[z]);
                }
            }


            string[] pliki = Plik.Split(new string[] { ";" }, StringSplitOptions.None);
            for (long z = 0; z < pliki.Length; z++)
            {
                if (pliki[z] != "")
                {
                    Console.WriteLine("plik:" + pliki[z]);
                    // Each non-empty entry is a file path opened as an attachment; a missing file
                    // throws and ends the send with that error.
                    message1.Attachments.Add(new System.Net.Mail.Attachment(pliki[z]));
                }
            }

                Console.WriteLine("Wysyłam:" + Temat);
            // The subject encoding is set before the subject text, and the body encoding before
            // the body, only when the job file asked for UTF-8.
            if (utf == true)
            { message1.SubjectEncoding = System.Text.Encoding.GetEncoding("utf-8");
                }
            message1.Subject = Temat;
            message1.IsBodyHtml = html;
                if (utf == true)
                {
                    message1.BodyEncoding = System.Text.Encoding.UTF8;
                }
            message1.Body = Body;

                // The notification text is lowercased and matched against fixed Polish phrases
                // mapping to OnFailure, OnSuccess, Delay, Never and None; any other text,
                // including an empty line, leaves the property at its default.
                if (deliveryNotificationOptions_.ToLower()=="po błędzie" || deliveryNotificationOptions_.ToLower() == "po bledzie")
                {   message1.DeliveryNotificationOptions = System.Net.Mail.DeliveryNotificationOptions.OnFailure;
                }
                else if (deliveryNotificationOptions_.ToLower() == "po dostarczeniu")
                {   message1.DeliveryNotificationOptions = System.Net.Mail.DeliveryNotificationOptions.OnSuccess;
                }
                else if (deliveryNotificationOptions_.ToLower() == "jeśli się opóźnia" || deliveryNotificationOptions_.ToLower() == "jesli się opoznia")
                { message1.DeliveryNotificationOptions = System.Net.Mail.DeliveryNotificationOptions.Delay;
                }
                else if (deliveryNotificationOptions_.ToLower() == "nigdy")
                { message1.DeliveryNotificationOptions = System.Net.Mail.DeliveryNotificationOptions.Never;
                }
                else if (deliveryNotificationOptions_.ToLower() == "brak")
                { message1.DeliveryNotificationOptions = System.Net.Mail.DeliveryNotificationOptions.None;
                }

                // Priority is matched the same way to Normal, High or Low; unmatched text keeps
                // the default priority.
                if (priority_.ToLower()=="normalny")
                { message1.Priority = System.Net.Mail.MailPriority.Normal;
                }
                else if (priority_.ToLower() == "wysoki")
                { message1.Priority = System.Net.Mail.MailPriority.High;
                }
                else if (priority_.ToLower() == "niski")
                { message1.Priority = System.Net.Mail.MailPriority.Low;
                }

                // Reply-To and Sender are set only when their lines are non-empty, and an invalid
                // address throws and is returned as the error.
                if (replyTo_ != "")
                { message1.ReplyTo = new System.Net.Mail.MailAddress(replyTo_);
                    Console.WriteLine("reply to:" + replyTo_);
                }
                if (sender_ != "")
                { message1.Sender = new System.Net.Mail.MailAddress(sender_);
                    Console.WriteLine("sender:" + sender_);
                    }

                Console.WriteLine("user:" + smtpuser);
                client.Credentials = credential;
                Console.WriteLine("smtpport:" + smtpport.ToString());
                Console.WriteLine("smtphost:" + smtphost);
                client.Port = smtpport;
                client.Host = smtphost;
                client.EnableSsl = ssl;
                // Disposing the message after the send also releases any attachment files it
                // opened, including when Send throws.
                using (message1)
                client.Send(message1);
                Console.WriteLine("Wysłałem:" + Temat);
                return "";
            }
            catch (Exception ex)
            { return ex.ToString(); }
        }
    }
}
