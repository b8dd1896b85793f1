/*
 * Tests the built 005 program and two of its classes, brought in under an extern alias so their
 * names stay apart from other assemblies. Sale writes ECRConf.ini under the C:\TaltavioPinPad name
 * in a fresh temp folder, runs the exe there, and returns whichever of aut.ini or blad.ini
 * appeared, prefixed so the caller can tell them apart. The last test calls the reading class
 * directly with the temp folder as working folder.
 */
extern alias SyveTec;
using System;
using System.IO;
using Xunit;
using IniFile = SyveTec::Sybeno.ECRTestApplication.ECRUtil.IniFile;
using Dane005 = SyveTec::SyveTec.Wczytywanie_Danych_Transakcji;

namespace Tests
{
    /// <summary>005: a card sale through the eService stand-in terminal, and the INI reading it rests on.</summary>
    public class PinPad005Tests
    {
        /// <summary>
        /// Where '/' is the only separator, Path.Combine treats this as relative, so it becomes one
        /// file in the temp folder with the backslashes in its name.
        /// </summary>
        const string Conf = @"C:\TaltavioPinPad\ECRConf.ini";

        static string Sale(string amount, string address)
        {
            using (var d = new TempDir())
            {
                // Amount uses a comma decimal and a PLN suffix; Port stays 3000 while the address
                // varies per test.
                d.Write(Conf, "[Transaction]\r\nAmount1=" + amount + "\r\n[Configuration]\r\nTid=T0001\r\nTerminalIPAddress=" + address + "\r\nPort=3000\r\n");
                Build.Run(d.Path, Build.Output("005_SyveTec", "SyveTec.exe"), "");
                var aut = d[@"C:\TaltavioPinPad\aut.ini"];
                var blad = d[@"C:\TaltavioPinPad\blad.ini"];
                // Both files existing would make the returned text ambiguous.
                Assert.False(File.Exists(aut) && File.Exists(blad));
                // If neither file exists, reading blad.ini throws FileNotFoundException and fails
                // the test.
                return File.Exists(aut) ? "aut:" + File.ReadAllText(aut) : "blad:" + File.ReadAllText(blad);
            }
        }

        [Fact]
        public void AnAcceptedSaleWritesAut()
        {
            var result = Sale("12,50PLN", "127.0.0.1");
            Assert.StartsWith("aut:Data:", result);
            Assert.EndsWith("OK" + Environment.NewLine, result);
        }

        [Fact]
        public void ADeclinedSaleOrABadAddressWritesBladWithTheReason()
        {
            Assert.Contains("Wycofano sie z transakcji", Sale("0,00PLN", "127.0.0.1"));
            Assert.Contains("problem z polaczeniem na ip:300.1.2.3:3000", Sale("12,50PLN", "300.1.2.3"));
        }

        [Fact]
        public void SettingsFallBackToTheirDefaultsAndAMissingKeyReadsEmpty()
        {
            using (var d = new TempDir())
            using (d.AsWorkingFolder())
            {
                // A comment line, a lowercase section and padding around key and value check that
                // lookups ignore case and whitespace; only Amount1 and Tid are given.
                d.Write(Conf, "; comment\r\n[transaction]\r\n amount1 =  7,00PLN  \r\n[Configuration]\r\nTid=T9\r\n");
                var dane = new Dane005().Wydaj_Dane_z_pliku();
                // Seven values in a fixed order: amount and Tid from the file, the rest empty or
                // their default numbers.
                Assert.Equal(new[] { "7,00PLN", "T9", "", "3000", "2000", "", "240" }, dane);
                using (var ini = new IniFile(Conf))
                {
                    Assert.Equal("", ini.IniReadValue("Configuration", "Brak"));
                    Assert.Equal("", ini.IniReadValue("Brak", "Tid"));
                }
                File.Delete(d[Conf]);
                // With the file gone, the first value becomes the marker Brak_Pliku instead of an
                // exception.
                Assert.Equal("Brak_Pliku", new Dane005().Wydaj_Dane_z_pliku()[0]);
            }
        }
    }
}
