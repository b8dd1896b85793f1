/*
 * Runs the built 011 program in a fresh temp folder after writing its configuration and a leftover
 * aut.ini, then reads the result files it leaves under the C:\TaltavioPinPad name prefix. The
 * accepted case checks aut.ini, the absence of blad.ini and the TID and six-digit code in
 * DaneTransakcji.txt. The failure cases check that blad.ini carries the decline status, an
 * initialisation error when no address is given, or the missing-configuration message.
 */
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>011: a card sale through the PosBridge stand-in, started as the user starts it.</summary>
    public class PinPad011Tests
    {
        /// <summary>
        /// The caller owns and must dispose the returned folder; the program has already exited by
        /// then.
        /// </summary>
        static TempDir Sale(string conf)
        {
            var d = new TempDir();
            if (conf != null) d.Write(@"C:\TaltavioPinPad\ECRConf.ini", conf);
            // The stale aut.ini lets the decline test show the program removes an old result, not
            // merely that it writes no new one.
            d.Write(@"C:\TaltavioPinPad\aut.ini", "z poprzedniej transakcji");
            Build.Run(d.Path, Build.Output("011_PolskieGalveZaPinPad", "Polskie_GalveZa_Pin_Pad.exe"), "");
            return d;
        }

        static string Read(TempDir d, string name) => File.ReadAllText(d[@"C:\TaltavioPinPad\" + name]);

        [Fact]
        public void AnAcceptedSaleWritesAutAndTheTidWithTheCode()
        {
            // Here the address carries its own port after a colon.
            using (var d = Sale("[Transaction]\r\nAmount1=12,50PLN\r\n[Configuration]\r\nTid=T0000042\r\nTerminalIPAddress=127.0.0.1:6000\r\n"))
            {
                Assert.EndsWith("OK" + System.Environment.NewLine, Read(d, "aut.ini"));
                Assert.False(File.Exists(d[@"C:\TaltavioPinPad\blad.ini"]));
                // Split on '\n' with Trim below, so either line ending passes.
                var dane = Read(d, "DaneTransakcji.txt").Split('\n');
                Assert.Equal("TID:T0000042", dane[0].Trim());
                Assert.Matches("^Kod Autoryzujący:[0-9]{6}$", dane[1].Trim());
            }
        }

        [Fact]
        public void ADeclinedSaleNoAddressOrNoConfigurationWritesBlad()
        {
            using (var d = Sale("[Transaction]\r\nAmount1=0,00PLN\r\n[Configuration]\r\nTid=T1\r\nTerminalIPAddress=127.0.0.1\r\n"))
            {
                Assert.Contains("Status transakcji:5", Read(d, "blad.ini"));
                Assert.False(File.Exists(d[@"C:\TaltavioPinPad\aut.ini"]));
            }
            // No TerminalIPAddress key at all.
            using (var d = Sale("[Transaction]\r\nAmount1=1,00PLN\r\n[Configuration]\r\nTid=T1\r\n"))
                Assert.Contains("Błąd inicjalizacji PosBridge", Read(d, "blad.ini"));
            using (var d = Sale(null))
                Assert.Contains("Brak pliku konfiguracyjnego", Read(d, "blad.ini"));
        }
    }
}
