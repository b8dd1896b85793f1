using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A running gateway stand-in, and a signing certificate (issued by a test CA) in the Mono certificate
    /// stores of a HOME of its own, shared by the BeltaVo and landalor tests.
    /// </summary>
    public sealed class GatewayFixture : IDisposable
    {
        public readonly TempDir Dir = new TempDir();
        public readonly string Address;
        public string Home => Dir["home"];
        public string Pem => Dir[@"gw/gateway.pem"];
        readonly Process gateway;

        public GatewayFixture()
        {
            Directory.CreateDirectory(Home);
            // A CA and a signing certificate made once with openssl (valid to 2056): Mono cannot use every key
            // openssl makes (for some it finds no private key in the store), and these are checked.
            foreach (var f in new[] { "ca.cer", "user.cer", "user.pfx", "user.pem" })
                File.Copy(Path.Combine(Build.Root, "tests", "data", f), Dir[f]);
            Exec("certmgr", "-add -c Trust ca.cer");
            Exec("certmgr", "-add -c My user.cer");
            Exec("certmgr", "-importKey -c -p test My user.pfx");

            Address = "http://127.0.0.1:" + Build.FreePort() + "/";
            gateway = Process.Start(new ProcessStartInfo("mono", "\"" + Build.Output("Gateway", "Gateway.exe") + "\" " + Address + " gw")
                { WorkingDirectory = Dir.Path, UseShellExecute = false, RedirectStandardOutput = true });
            gateway.OutputDataReceived += (s, e) => { };
            gateway.BeginOutputReadLine();
            for (int i = 0; i < 600 && !File.Exists(Pem); i++) Thread.Sleep(100);
            Thread.Sleep(500);
        }

        void Exec(string file, string args)
        {
            var psi = new ProcessStartInfo(file, args) { WorkingDirectory = Dir.Path, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.EnvironmentVariables["HOME"] = Home;
            psi.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            using (var p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException(file + " " + args + ": " + err.Result);
            }
        }

        /// <summary>
        /// Runs BeltaVo from a copy of its build folder whose config points at the gateway and at jpkFolder,
        /// in work, answering the certificate dialog with a click on OK as a user would.
        /// </summary>
        public string RunBeltaVo(TempDir work, string args, string jpkFolder, string publicKey)
        {
            var app = work["app"];
            Directory.CreateDirectory(app);
            foreach (var f in Directory.GetFiles(Path.GetDirectoryName(Build.Output("001_BeltaVo", "BeltaVo.exe"))))
                File.Copy(f, Path.Combine(app, Path.GetFileName(f)));
            var config = Path.Combine(app, "BeltaVo.exe.config");
            var settings = File.ReadAllText(config).Replace("https://e-dokumenty.mf.gov.pl/", Address);
            if (jpkFolder != null) settings = settings.Replace(@"<value>C:\taltavio2us</value>", "<value>" + jpkFolder + "</value>");
            File.WriteAllText(config, settings);
            File.Copy(publicKey, work[@"C:\Program Files\TALTAVIO\3af5843ae11db6d94edf0ea502b5cd1a.pem"], true);

            // Clicks OK, while the dialog (found by its buttons) shows: a click before it is mapped is lost.
            var done = false;
            var answer = new Thread(() =>
            {
                var seen = false;
                for (int i = 0; i < 600 && !done; i++)
                {
                    var ok = Xdotool("search --onlyvisible --name ^OK$").Split('\n').LastOrDefault(w => w != "");
                    if (ok != null && Xdotool("search --onlyvisible --name ^Anuluj$") != "")
                    {
                        seen = true;
                        Thread.Sleep(500);
                        Xdotool("mousemove --window " + ok + " 10 10 click 1");
                    }
                    else if (seen) return;
                    Thread.Sleep(200);
                }
            }) { IsBackground = true };
            answer.Start();
            var run = Build.Run(work.Path, Path.Combine(app, "BeltaVo.exe"), args, 120000, p =>
            {
                p.EnvironmentVariables["HOME"] = Home;
                p.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            });
            done = true;
            return run.output;
        }

        const string Jpk = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><JPK xmlns=\"http://jpk.mf.gov.pl/wzor/2017/11/13/1113/\"><Naglowek>" +
                           "<KodFormularza kodSystemowy=\"JPK_VAT (3)\" wersjaSchemy=\"1-1\">JPK_VAT</KodFormularza></Naglowek></JPK>";
        string record;

        /// <summary>
        /// The .status record that BeltaVo wrote for jpk.xml, a document the gateway accepted (sent once).
        /// </summary>
        public string SentRecord()
        {
            if (record == null)
            {
                var work = new TempDir();
                Directory.CreateDirectory(work["jpk"]);
                work.Write("jpk/jpk.xml", Jpk);
                RunBeltaVo(work, "JPK", work["jpk"], Pem);
                record = File.ReadAllText(work[@"C:\taltavio2us\Upo\jpk.xml.status"]);
                work.Dispose();
            }
            return record;
        }

        internal static string Xdotool(string args)
        {
            using (var p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                var output = p.StandardOutput.ReadToEnd().Trim();
                p.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            try { gateway.Kill(); } catch (InvalidOperationException) { }
            Dir.Dispose();
        }
    }

    [CollectionDefinition("Gateway")]
    public class GatewayCollection : ICollectionFixture<GatewayFixture> { }
}
