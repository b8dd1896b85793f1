/*
 * Helpers the tests share. TempDir gives each test its own folder under the system temp path, maps
 * names into it, deletes it on dispose and can make it the working folder for a while. Build finds
 * the repository root by walking up from the test binaries to Enterprise.slnx, locates built
 * programs under its build folder and runs them under mono with captured output and a timeout.
 * FixedAnswerServer is an HTTP listener on a free loopback port whose background thread answers
 * every request with the same status and body until disposed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Tests
{
    /// <summary>Temporary working folder, build locations and process runs shared by the tests.</summary>
    public sealed class TempDir : IDisposable
    {
        /// <summary>
        /// The GUID suffix keeps folders from different tests and runs apart.
        /// </summary>
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "enterprise-tests-" + Guid.NewGuid().ToString("N"));
        public TempDir() { Directory.CreateDirectory(Path); }
        /// <summary>
        /// Path.Combine returns name itself when it is rooted, so only relative names, including
        /// ones with backslashes where '/' is the separator, land inside the folder.
        /// </summary>
        public string this[string name] => System.IO.Path.Combine(Path, name);
        /// <summary>
        /// Overwrites an existing file; the parent folder must already exist, since WriteAllText
        /// creates none.
        /// </summary>
        public string Write(string name, string text) { File.WriteAllText(this[name], text); return this[name]; }

        /// <summary>Makes this the working folder until the result is disposed.</summary>
        public IDisposable AsWorkingFolder() => new WorkingFolder(Path);

        sealed class WorkingFolder : IDisposable
        {
            /// <summary>
            /// Field initializers run before the constructor body, so this captures the folder in
            /// use before it is changed and Dispose restores it.
            /// </summary>
            readonly string previous = Environment.CurrentDirectory;
            public WorkingFolder(string path) { Environment.CurrentDirectory = path; }
            public void Dispose() => Environment.CurrentDirectory = previous;
        }
        /// <summary>
        /// An IOException while deleting, such as a file still in use, is swallowed so cleanup does
        /// not fail the test; other exceptions still propagate.
        /// </summary>
        public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
    }

    public static class Build
    {
        /// <summary>
        /// Worked out once, when Build is first used.
        /// </summary>
        public static readonly string Root = FindRoot();

        static string FindRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Enterprise.slnx"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        /// <summary>
        /// For example Output("008_Drarano", "Drarano.exe") gives
        /// Root/build/008_Drarano/Drarano.exe.
        /// </summary>
        public static string Output(string project, string file) => Path.Combine(Root, "build", project, file);

        /// <summary>Runs a built program under mono in the given folder; returns its exit code and output.</summary>
        public static (int code, string output) Run(string workDir, string exe, string args, int timeoutMs = 60000, Action<ProcessStartInfo> setup = null)
        {
            // The exe path is quoted so it stays one argument; args are appended as given and
            // split by the usual rules.
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
            {
                WorkingDirectory = workDir, UseShellExecute = false,
                RedirectStandardOutput = true, RedirectStandardError = true
            };
            // Runs after the defaults are set, so a caller can change them, as MailTests does to
            // set TEMP.
            setup?.Invoke(psi);
            using (var p = Process.Start(psi))
            {
                // Both streams are read asynchronously before waiting, so a program filling one
                // pipe cannot stall while the other goes unread.
                var err = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEndAsync();
                // On timeout the program is killed and a TimeoutException naming it is thrown.
                if (!p.WaitForExit(timeoutMs)) { p.Kill(); throw new TimeoutException(exe + " did not end"); }
                // Standard output comes first and standard error after it, not interleaved.
                return (p.ExitCode, output.Result + err.Result);
            }
        }

        /// <summary>
        /// Binding port 0 lets the system choose; the listener is stopped at once, so the port is
        /// only likely to still be free when used.
        /// </summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}

namespace Tests
{
    /// <summary>A server of the test's own that gives every request the same answer.</summary>
    public sealed class FixedAnswerServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Fixed at construction, with the trailing slash HttpListener prefixes need.
        /// </summary>
        public string Address { get; } = "http://127.0.0.1:" + Build.FreePort() + "/";

        public FixedAnswerServer(int status, string body)
        {
            listener.Prefixes.Add(Address);
            listener.Start();
            // A background thread, so a server left undisposed does not keep the test process
            // alive.
            new System.Threading.Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = listener.GetContext();
                        // The same bytes for every request; the request itself is never read.
                        var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                        context.Response.StatusCode = status;
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();
    }
}
