/*
 * Drives the built MailsC program end to end: each test writes a numbered job file in Windows-1250
 * under the AXEL subfolder, runs the program with that number as its argument and reads back the
 * .out or .log file left beside the job. The success test starts a local aiosmtpd server on a free
 * port and waits until it accepts connections. It then sends one plain job and one that asks for
 * SSL, kills the server and checks the headers and base64 attachment the server printed. The
 * failure test starts no server and checks only the failure text the program writes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>009: one mail job against Debian's aiosmtpd, which prints what it receives.</summary>
    public class MailTests
    {
        // TEMP ends with "/", so %TEMP%\AXEL\mailN.txt is the file "\AXEL\mailN.txt" in the test's folder.
        static string Job(TempDir d, string nr) => d[@"\AXEL\mail" + nr];

        // Line order as MailsC reads the job file; Send's parameters take them as the code maps them.
        static void WriteJob(TempDir d, string nr, int port, string to, string attachment, string ssl = "0")
        {
            // Order is positional: the fourth entry is the port, the seventh the recipient, the
            // tenth the attachment path and the eleventh the SSL flag, all filled from the
            // arguments; the Polish letters in subject and body are why the subject is expected in
            // encoded utf-8 form.
            var lines = new[] { "x", "user", "pass", port.ToString(), "127.0.0.1", "from@example.com", to, "Zażółć temat", "nip",
                attachment, ssl, "1", "UTF-8", "cc@example.com", "bcc@example.com", "po dostarczeniu", "wysoki",
                "reply@example.com", "sender@example.com", "Treść <b>raz</b>", "dwa" };
            // CRLF line ends with a trailing CRLF, written in Windows-1250 so the Polish letters
            // reach the program in that code page; the file is mailN.txt.
            File.WriteAllText(Job(d, nr) + ".txt", string.Join("\r\n", lines) + "\r\n", Encoding.GetEncoding("Windows-1250"));
        }

        /// <summary>
        /// TEMP is set to the test folder with a trailing slash, which is what makes Job's path
        /// land inside it; the 60 s timeout turns a hung send into a TimeoutException rather than a
        /// blocked test.
        /// </summary>
        static string RunMails(TempDir d, string nr) =>
            Build.Run(d.Path, Build.Output("009_MailsC", "MailsC.exe"), nr, 60000, p => p.EnvironmentVariables["TEMP"] = d.Path + "/").output;

        [Fact]
        public void SendsTheJobToTheSmtpServerAndWritesAnEmptyOutLine()
        {
            using (var d = new TempDir())
            {
                var port = Build.FreePort();
                // Standard output is redirected so the messages the server prints can be read
                // after it is killed.
                var smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + port)
                    { UseShellExecute = false, RedirectStandardOutput = true });
                try
                {
                    // Polls at most 50 times at 100 ms, about 5 s; if the server never answers,
                    // the loop simply ends and the sends below fail instead.
                    for (int i = 0; i < 50 && !Listening(port); i++) Thread.Sleep(100);
                    d.Write("att.txt", "zalacznik");
                    WriteJob(d, "7", port, "to@example.com", d["att.txt"]);
                    RunMails(d, "7");
                    Assert.Equal(Environment.NewLine, File.ReadAllText(Job(d, "7") + ".out"));
                    // With SSL asked for, a server without it is refused.
                    WriteJob(d, "8", port, "ssl@example.com", "", "1");
                    RunMails(d, "8");
                    Assert.Contains("secure connections", File.ReadAllText(Job(d, "8") + ".out"));
                }
                finally { smtp.Kill(); }
                // Read only after Kill, because ReadToEnd returns once the pipe closes and would
                // block while the server runs.
                var mail = smtp.StandardOutput.ReadToEnd();
                Assert.Contains("From: from@example.com", mail);
                Assert.Contains("To: to@example.com", mail);
                Assert.Contains("Cc: cc@example.com", mail);
                Assert.Contains("Subject: =?utf-8?", mail);
                Assert.Contains("Reply-To: reply@example.com", mail);
                Assert.Contains("Sender: sender@example.com", mail);
                Assert.Contains("X-Priority: 1", mail);
                Assert.Contains("text/html; charset=utf-8", mail);
                Assert.Contains("filename=att.txt", mail);
                // The attachment travels base64-encoded, so it is looked for in that form.
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("zalacznik")), mail);
                // Shows the refused SSL job never reached the server.
                Assert.DoesNotContain("ssl@example.com", mail);
            }
        }

        [Fact]
        public void ABadAddressOrAMissingAttachmentWritesTheFailureAndAMissingJobOnlyTheLog()
        {
            using (var d = new TempDir())
            {
                var port = Build.FreePort();
                // The port comes from FreePort and no server is started, so nothing listens there.
                WriteJob(d, "1", port, "not an address", "");
                WriteJob(d, "2", port, "to@example.com", d["brak.txt"]);
                RunMails(d, "1");
                RunMails(d, "2");
                // Job 3 is never written, so this run takes the missing-job path that leaves only
                // a .log.
                RunMails(d, "3");
                Assert.Contains("FormatException", File.ReadAllText(Job(d, "1") + ".out"));
                Assert.Contains("FileNotFoundException", File.ReadAllText(Job(d, "2") + ".out"));
                Assert.False(File.Exists(Job(d, "3") + ".out"));
                Assert.Contains("brak pliku:", File.ReadAllText(Job(d, "3") + ".log"));
            }
        }

        /// <summary>
        /// Connects and closes at once; a refused connection surfaces as SocketException and means
        /// not listening yet.
        /// </summary>
        static bool Listening(int port)
        {
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }
    }
}
