/*
 * Tests the card-payment program end to end and through its form's private members. Pay builds a
 * temp folder with an ECRConf.ini and a root certificate, then runs the built program there with
 * HOME pointed inside the folder. Result reads the files the program leaves in C:\TaltavioPinPad.
 * A test judges the outcome by which of aut.ini and blad.ini exists and by the paragon1.txt
 * record; the authorised sale also waits for the printed receipt. The other tests build
 * MainECRWindow directly and reach its fields and methods by reflection, with XDG_CONFIG_HOME
 * moved into a temp folder and restored afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using ECRTestApplication;
using Sybeno.ECRTestApplication.Services;
using Xunit;

namespace Tests
{
    /// <summary>004: the automatic card payment through the PED stand-in, and the form's rules it rests on.</summary>
    public class Ecr004Tests
    {
        // Where the CUPS-PDF printer that .ci/run sets up puts what it prints.
        const string PrintedFolder = "/var/spool/cups-pdf/out";

        /// <summary>
        /// Holds the output of the last Pay run, so that Result can show it when an expected file
        /// is missing.
        /// </summary>
        static string output;

        static TempDir Pay(string address, string amount)
        {
            var d = new TempDir();
            Directory.CreateDirectory(d["c:/TaltavioPinPad"]);
            // HOME gets a folder of its own inside the test folder, so files the program writes
            // there can be checked.
            Directory.CreateDirectory(d["home"]);
            d.Write("root.pem", "certyfikat");
            // The amount has a comma decimal and a currency suffix; 12,50PLN shows up in the
            // record as Kwota: 1250 and Waluta: PLN.
            d.Write(@"c:\TaltavioPinPad\ECRConf.ini", "[Transaction]\r\nAmount1Label=Kwota\r\nAmount1=" + amount + "\r\nCustomLine1=Dziekujemy\r\n" +
                    "CashierID=7\r\nTableID=3\r\n[Configuration]\r\nTerminalIPAddress=" + address + "\r\nCertificationPath=root.pem\r\n");
            // Waits up to 60000 ms for the program to finish.
            output = Build.Run(d.Path, Build.Output("004_Sybeno", "ECRTestApplication.exe"), "", 60000, p => p.EnvironmentVariables["HOME"] = d["home"]).output;
            return d;
        }

        static string Result(TempDir d, string name)
        {
            // The run's output becomes the failure message.
            Assert.True(File.Exists(d[@"C:\TaltavioPinPad\" + name]), output);
            return File.ReadAllText(d[@"C:\TaltavioPinPad\" + name]);
        }

        [Fact]
        public void AnAuthorisedSaleWritesAutTheRecordAndPrintsTheReceipt()
        {
            // One second is taken off, so a PDF written in the same second as the start still
            // passes the LastWriteTime check.
            var started = DateTime.Now.AddSeconds(-1);
            using (var d = Pay("127.0.0.1", "12,50PLN"))
            {
                Assert.EndsWith("Authorised" + Environment.NewLine, Result(d, "aut.ini"));
                Assert.False(File.Exists(d[@"C:\TaltavioPinPad\blad.ini"]));
                var record = Result(d, "paragon1.txt");
                // "Kod autoryzacji: " is 17 characters long, so Substring(17) leaves the code,
                // which must be six digits.
                var code = record.Split('\n').Single(l => l.StartsWith("Kod autoryzacji: ")).Substring(17).Trim();
                Assert.Matches("^[0-9]{6}$", code);
                Assert.Contains("Kwota: 1250", record);
                Assert.Contains("Waluta: PLN", record);
                // Exactly one file in HOME has posdata\LogiPinPad in its name.
                Assert.Single(Directory.GetFiles(d["home"]), f => f.Contains(@"posdata\LogiPinPad"));

                // CUPS prints the jobs in turn, so the receipt may wait behind others.
                string printed = "";
                // Polls every 500 ms for at most 120 rounds, about a minute, and rereads every PDF
                // since started until one of them holds the code.
                for (int i = 0; i < 120 && !printed.Contains(code); i++)
                {
                    System.Threading.Thread.Sleep(500);
                    printed = "";
                    foreach (var pdf in new DirectoryInfo(PrintedFolder).GetFiles("*.pdf").Where(f => f.LastWriteTime >= started))
                    {
                        // With - as its second argument, pdftotext writes the text to standard
                        // output.
                        var text = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf.FullName + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
                        printed += text.StandardOutput.ReadToEnd();
                    }
                }
                Assert.Contains("KOD AUT.: " + code, printed);
                Assert.Contains("KWOTA: 12,50PLN", printed);
            }
        }

        [Fact]
        public void ADeclinedSaleOrAMissingAddressWritesBlad()
        {
            // A zero amount is declined: blad.ini ends with Not Authorised and no aut.ini is
            // written.
            using (var d = Pay("127.0.0.1", "0,00PLN"))
            {
                Assert.EndsWith("Not Authorised" + Environment.NewLine, Result(d, "blad.ini"));
                Assert.False(File.Exists(d[@"C:\TaltavioPinPad\aut.ini"]));
            }
            // With no terminal address, blad.ini starts with Data: and no aut.ini is written.
            using (var d = Pay("", "12,50PLN"))
            {
                Assert.StartsWith("Data:", Result(d, "blad.ini"));
                Assert.False(File.Exists(d[@"C:\TaltavioPinPad\aut.ini"]));
            }
        }

        [Fact]
        public void DataczasMakesThePedsDateTimeReadable()
        {
            var operacje = new Operacje_na_znakach();
            // The 14-digit yyyyMMddHHmmss value becomes yyyy-MM-dd HH:mm:ss, and brak comes back
            // unchanged.
            Assert.Equal("2026-12-14 09:05:07", operacje.dataczas("20261214090507"));
            Assert.Equal("brak", operacje.dataczas("brak"));
        }

        /// <summary>
        /// Reads a private instance field by name; a wrong name makes GetField return null, and the
        /// call then throws.
        /// </summary>
        static object Member(object form, string name) =>
            typeof(MainECRWindow).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>
        /// Invokes a private instance method; any exception it throws arrives wrapped in
        /// TargetInvocationException.
        /// </summary>
        static void Call(object form, string name, params object[] args) =>
            typeof(MainECRWindow).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);

        [Fact]
        public void ClearFormEmptiesItsKindAndTheConversionRateIsShownWithItsExponentAndAnUnreadableStatusIsAnError()
        {
            using (var d = new TempDir())
            using (d.AsWorkingFolder())
            {
                var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                // Set for this test only and restored in finally, so later tests see the earlier
                // value.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", d.Path);
                try
                {
                    using (var form = new MainECRWindow())
                    {
                        ((TextBox)Member(form, "TB_DoTxnResp_ConversionRate")).Text = "0,0045";
                        ((TextBox)Member(form, "TB_DCCQuot_MerchantName")).Text = "SKLEP";
                        ((TextBox)Member(form, "textBox")).Text = "OK";
                        // The byte chooses which boxes are cleared: 0x04 clears the conversion
                        // rate but not the merchant name, 0x12 clears the merchant name but not
                        // textBox, and 0x00 clears textBox.
                        Call(form, "ClearForm", (byte)0x04);
                        Assert.Equal("", ((TextBox)Member(form, "TB_DoTxnResp_ConversionRate")).Text);
                        Assert.Equal("SKLEP", ((TextBox)Member(form, "TB_DCCQuot_MerchantName")).Text);
                        Call(form, "ClearForm", (byte)0x12);
                        Assert.Equal("", ((TextBox)Member(form, "TB_DCCQuot_MerchantName")).Text);
                        Assert.Equal("OK", ((TextBox)Member(form, "textBox")).Text);
                        Call(form, "ClearForm", (byte)0x00);
                        Assert.Equal("", ((TextBox)Member(form, "textBox")).Text);
                        form.WrtText.Close();
                    }
                    // A status the terminal leaves empty does not keep the box's earlier "Authorised".
                    using (var form = new MainECRWindow())
                    {
                        typeof(MainECRWindow).GetField("_PedServices", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, new PedServices());
                        ((TextBox)Member(form, "TB_DoTxnResp_TransactionStatus")).Text = "Authorised";
                        // Deleted first, so any aut.ini present afterwards can only come from this
                        // call.
                        File.Delete(d[@"C:\TaltavioPinPad\aut.ini"]);
                        Call(form, "DisplayDoTransactionResult");
                        Assert.False(File.Exists(d[@"C:\TaltavioPinPad\aut.ini"]));
                        Assert.True(File.Exists(d[@"C:\TaltavioPinPad\blad.ini"]));
                    }
                    // The rate digits take the exponent as decimal places with a comma: 45 and 4
                    // give 0,0045, 1234 and 4 give 0,1234, 12345 and 2 give 123,45.
                    foreach (var (rate, exponent, shown) in new[] { ("45", 4, "0,0045"), ("1234", 4, "0,1234"), ("12345", 2, "123,45") })
                    {
                        using (var form = new MainECRWindow())
                        {
                            var services = new PedServices();
                            services._TransactionPublisher.ConversionRateOut = rate;
                            services._TransactionPublisher.FXExponentAppliedOut = exponent;
                            services._SettlementPublisher.ConversionRateOut = rate;
                            services._SettlementPublisher.FXExponentAppliedOut = exponent;
                            typeof(MainECRWindow).GetField("_PedServices", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, services);
                            // The settlement display and the transaction display must each show
                            // the same formatted rate, which is why both publishers get the same
                            // values.
                            Call(form, "DisplaySettlementRecord");
                            Assert.Equal(shown, ((TextBox)Member(form, "TB_DoTxnResp_ConversionRate")).Text);
                            Call(form, "DisplayDoTransactionResult");
                            Assert.Equal(shown, ((TextBox)Member(form, "TB_DoTxnResp_ConversionRate")).Text);
                        }
                    }
                }
                finally { Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config); }
            }
        }
    }
}
