/*
 * Tests the built 012 program as a whole and through its Poloczenie class. Pay starts the
 * PolcardTerminal helper on a free port, waits until it listens, writes a configuration pointing
 * at that port, runs the program and then kills the helper to collect the frames it logged. The
 * retry test starts the program with nothing listening, finds its retry window through
 * GatewayFixture.Xdotool, then starts the helper and clicks the button. The last test plays the
 * terminal itself with a TcpListener, exchanging frames as a two-byte length header followed by
 * ASCII text, and checks the exact bytes and the texts GetStatus gives.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Terminal_POLCARD_Platnosc;
using Xunit;

namespace Tests
{
    /// <summary>012: a card payment over TCP against the POLCARD terminal stand-in, and the framing it rests on.</summary>
    public class Polcard012Tests
    {
        /// <summary>
        /// Amount3 carries the refund amount, empty for a plain payment; the port goes into the
        /// Transaction section while the address stays loopback.
        /// </summary>
        static string Conf(int port, string amount, string refund = "") =>
            "[Transaction]\r\nAmount1Label=Kwota\r\nAmount1=" + amount + "\r\nAmount2=\r\nAmount3=" + refund + "\r\nPort=" + port +
            "\r\nWersja=1.0\r\nDataWersji=2019\r\nresponsetype=\r\n[Configuration]\r\nTerminalIPAddress=127.0.0.1\r\n";

        /// <summary>Runs the program in a folder holding conf (none when null), against a terminal stand-in when one is wanted.</summary>
        static string Pay(TempDir d, Func<int, string> conf, bool terminal = true)
        {
            var port = Build.FreePort();
            Process stub = null;
            if (terminal)
            {
                // The exe path is quoted so it stays one argument; the helper takes address and
                // port, and its standard output is the frame log returned below.
                stub = Process.Start(new ProcessStartInfo("mono", "\"" + Build.Output("PolcardTerminal", "PolcardTerminal.exe") + "\" 127.0.0.1 " + port)
                    { UseShellExecute = false, RedirectStandardOutput = true });
                // Waits at most about 10 s, 100 tries at 100 ms.
                for (int i = 0; i < 100 && !Listening(port); i++) Thread.Sleep(100);
            }
            if (conf != null) d.Write(@"c:\TaltavioPinPad\ECRConf.ini", conf(port));
            Build.Run(d.Path, Build.Output("012_TerminalPOLCARDPlatnosc", "Terminal_POLCARD_Platnosc.exe"), "");
            // With no helper there is no log to return.
            if (stub == null) return "";
            // Killed before reading, because ReadToEnd waits for the pipe to close.
            stub.Kill();
            return stub.StandardOutput.ReadToEnd();
        }

        static bool Listening(int port)
        {
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        static string Result(TempDir d, string name) => File.ReadAllText(d[@"C:\TaltavioPinPad\" + name]);

        [Fact]
        public void AnAcceptedPaymentWritesAutAndTheTidWithTheCode()
        {
            using (var d = new TempDir())
            {
                var frames = Pay(d, port => Conf(port, "12,50PLN"));
                // For 12,50PLN the request carries 1250, zero-padded to twelve digits, with 00 in
                // the field where a refund sends 20.
                Assert.Contains("<- |2811111|00|000|000000001250|", frames);
                Assert.EndsWith("Transakcja zakceptowana" + Environment.NewLine, Result(d, "aut.ini"));
                var dane = Result(d, "DaneTransakcji.txt");
                Assert.Contains("TID:POLC0001", dane);
                // The authorization line holds the terminal's whole answer frame, not only the
                // six-digit code.
                Assert.Matches("Kod Autoryzujący:\\|2810000\\|00\\|000\\|0000\\|[0-9]{6}\\|", dane);
                Assert.False(File.Exists(d[@"C:\TaltavioPinPad\blad.ini"]));
            }
        }

        [Fact]
        public void ARefusalOrNoConfigurationWritesBlad()
        {
            using (var d = new TempDir())
            {
                Pay(d, port => Conf(port, "0,00PLN"));
                Assert.EndsWith("Odmowa" + Environment.NewLine, Result(d, "blad.ini"));
                Assert.False(File.Exists(d[@"C:\TaltavioPinPad\aut.ini"]));
            }
            using (var d = new TempDir())
            {
                // Neither configuration nor helper, so the program is expected to report the
                // missing file.
                Pay(d, null, terminal: false);
                Assert.EndsWith("Brak pliku konfiguracyjnego" + Environment.NewLine, Result(d, "blad.ini"));
            }
        }

        [Fact]
        public void AnUnreachableTerminalWritesBladAndLeavesTheRetryButtonWhichPaysOnceItAnswers()
        {
            using (var d = new TempDir())
            {
                var port = Build.FreePort();
                d.Write(@"c:\TaltavioPinPad\ECRConf.ini", Conf(port, "12,50PLN"));
                var exe = Build.Output("012_TerminalPOLCARDPlatnosc", "Terminal_POLCARD_Platnosc.exe");
                // Started directly instead of through Build.Run, which would wait for an exit that
                // does not come while the retry window stays open.
                var program = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { WorkingDirectory = d.Path, UseShellExecute = false });
                Process stub = null;
                try
                {
                    string retry = "";
                    // Polls up to about 30 s for a visible window whose name starts with Pon; the
                    // last line of the answer is used below as the window id.
                    for (int i = 0; i < 300 && retry == ""; i++) { Thread.Sleep(100); retry = GatewayFixture.Xdotool("search --onlyvisible --name ^Pon"); }
                    Assert.EndsWith("Brak połączenia" + Environment.NewLine, Result(d, "blad.ini"));
                    // The failed connection has to leave the program running, or there would be no
                    // button to click.
                    Assert.False(program.HasExited);

                    stub = Process.Start(new ProcessStartInfo("mono", "\"" + Build.Output("PolcardTerminal", "PolcardTerminal.exe") + "\" 127.0.0.1 " + port)
                        { UseShellExecute = false, RedirectStandardOutput = true });
                    for (int i = 0; i < 100 && !Listening(port); i++) Thread.Sleep(100);
                    // Clicks 10 pixels into the last window found.
                    GatewayFixture.Xdotool("mousemove --window " + retry.Split('\n').Last() + " 10 10 click 1");
                    // The retry runs inside the still-open program, so success is noticed only by
                    // polling for aut.ini, up to about 30 s.
                    for (int i = 0; i < 300 && !File.Exists(d[@"C:\TaltavioPinPad\aut.ini"]); i++) Thread.Sleep(100);
                    Assert.EndsWith("Transakcja zakceptowana" + Environment.NewLine, Result(d, "aut.ini"));
                    // The blad.ini of the first attempt has to be gone after the successful retry.
                    Assert.False(File.Exists(d[@"C:\TaltavioPinPad\blad.ini"]));
                }
                finally
                {
                    // Runs whether or not the asserts passed, so neither program nor helper
                    // outlives the test.
                    if (!program.HasExited) program.Kill();
                    stub?.Kill();
                }
            }
        }

        [Fact]
        public void ARefundToCardSendsItsOwnFrame()
        {
            using (var d = new TempDir())
            {
                // 5,00PLN in Amount3 makes this a refund: field 20 and 500 padded to twelve
                // digits, while 12,50PLN does not appear.
                Assert.Contains("<- |2811111|20|000|000000000500|", Pay(d, port => Conf(port, "12,50PLN", "5,00PLN")));
                // An accepted refund is recorded as such in blad.ini, not as a payment.
                Assert.EndsWith("Zwrot na kartę zakceptowany" + Environment.NewLine, Result(d, "blad.ini"));
                Assert.False(File.Exists(d[@"C:\TaltavioPinPad\aut.ini"]));
            }
        }

        [Fact]
        public void FramesCarryTheirLengthAndTlvsAndGetStatusMapsTheTerminalsCodes()
        {
            using (var d = new TempDir())
            using (d.AsWorkingFolder())
            {
                // Port 0 lets the system choose a free port, read back from LocalEndpoint below;
                // this listener takes the terminal's part.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                try
                {
                    var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                    var p = new Poloczenie("12,50PLN", "", "127.0.0.1", "", port, "1.0", "2019", "5");
                    // Accepting starts before Polacz connects, and Polacz runs on its own thread
                    // because it does not finish until the answer below is sent.
                    var accept = listener.AcceptTcpClientAsync();
                    var connect = new Thread(() => p.Polacz());
                    connect.Start();
                    var terminal = accept.Result.GetStream();

                    // After the fixed fields come TLV entries, each a tag, a four-character length
                    // and the data in hex, two characters per byte; 0013 precedes 38 hex
                    // characters, 19 bytes, so that length is hexadecimal.
                    var opening = ReadFrame(terminal);
                    Assert.Equal("|2841111|0|||||1|0106|" +
                                 "1C10" + "0008" + "54414C544156494F" +
                                 "1C11" + "0003" + "312E30" +
                                 "1C12" + "0013" + "323031392F30392F31392031323A34333A3030" +
                                 "1C19" + "0007" + "30303437343031|", opening);
                    // Answering the opening frame lets Polacz finish; T1 is what Zwroc_Dane then
                    // gives as its first value.
                    Send(terminal, "|2840000|0|||T1");
                    connect.Join();
                    Assert.Equal("T1", p.Zwroc_Dane()[0]);

                    // Called on the test thread: it returns with no answer sent yet, so the
                    // request is read straight after.
                    p.TransakcjaKarta();
                    Assert.Equal("|2811111|00|000|000000001250|", ReadFrame(terminal));

                    // Each check sends one answer, clears receiveCompleted so Czekaj waits for
                    // that fresh answer, then asks GetStatus to interpret it.
                    string Status(string frame)
                    {
                        Send(terminal, frame);
                        p.receiveCompleted = false;
                        p.Czekaj();
                        return p.GetStatus();
                    }
                    // Worked mapping: 2821000 yields the waiting text with its code, 4407 means
                    // cancelled, 4400 comes back as Odmowa with the code, and a ZGODAKODAUT answer
                    // keeps its code upper-cased as AB12.
                    Assert.Equal("Czekam na autoryzację 1234", Status("|2821000|x|1234|"));
                    Assert.Equal("Transakcja została anulowana", Status("|2810000|00|000|4407|"));
                    Assert.Equal("Odmowa(4400)", Status("|2810000|00|000|4400|"));
                    Assert.Equal("Zadzwoń do Polcard", Status("|ZADZWONPOLCARD+48225153000|"));
                    Assert.Equal("Transakcja zakceptowana", Status("|ZGODAKODAUT|ab12|"));
                    Assert.Equal("AB12", p.Zwroc_Dane()[1]);
                    // A numeric acceptance keeps the whole frame as its data, unlike ZGODAKODAUT,
                    // which keeps only the code.
                    Assert.Equal("Transakcja zakceptowana", Status("|2810000|00|000|0000|654321|"));
                    Assert.Equal("|2810000|00|000|0000|654321|", p.Zwroc_Dane()[1]);
                }
                finally { listener.Stop(); }

                // The status question's length byte counts its nine bytes.
                listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                try
                {
                    var p = new Poloczenie("", "", "127.0.0.1", "", ((IPEndPoint)listener.LocalEndpoint).Port, "", "", "");
                    var accept = listener.AcceptTcpClientAsync();
                    var ask = new Thread(() => p.Zapytanie());
                    ask.Start();
                    var terminal = accept.Result.GetStream();
                    // One Read into a buffer larger than the expected eleven bytes, two of header
                    // and nine of text.
                    var frame = new byte[64];
                    var length = terminal.Read(frame, 0, frame.Length);
                    Assert.Equal(new byte[] { 0, 9 }.Concat(Encoding.ASCII.GetBytes("|2821311|")), frame.Take(length));
                    // Answered so Zapytanie can finish and Join returns.
                    Send(terminal, "|2840000|0|||T1");
                    ask.Join();
                }
                finally { listener.Stop(); }
            }
        }

        /// <summary>
        /// Takes only the header's second byte as the length, so a body is at most 255 bytes; the
        /// loop repeats Read because TCP may deliver the body in pieces.
        /// </summary>
        static string ReadFrame(NetworkStream stream)
        {
            var header = new byte[2];
            Assert.Equal(2, stream.Read(header, 0, 2));
            var body = new byte[header[1]];
            for (int read = 0; read < body.Length;) read += stream.Read(body, read, body.Length - read);
            return Encoding.ASCII.GetString(body);
        }

        static void Send(NetworkStream stream, string body)
        {
            // Mirrors ReadFrame: a zero byte, the length in one byte, then ASCII text; the byte
            // cast keeps only the low eight bits, so bodies must stay under 256 characters.
            var frame = new byte[] { 0, (byte)body.Length }.Concat(Encoding.ASCII.GetBytes(body)).ToArray();
            stream.Write(frame, 0, frame.Length);
        }
    }
}
