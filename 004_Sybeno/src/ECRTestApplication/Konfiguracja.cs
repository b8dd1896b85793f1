/*
 * Runs terminal service calls from one shared _PedServices instance on background threads.
 * serverstart runs the event-server start-up to completion, then leaves a second thread waiting
 * for terminal events. certyfikat sets a fixed PEM path on the certificate publisher, then runs
 * SetSSLCertificate to completion.
 */
using System.Linq;
using System.Threading;

namespace ECRTestApplication
{
    class Konfiguracja
    {
        private Thread StartTerminalEventServerThread;
        private Thread WaitEventThread;
        private Thread SetSSLCertificateThread;
        Sybeno.ECRTestApplication.Services.PedServices _PedServices = new Sybeno.ECRTestApplication.Services.PedServices();

        public void serverstart()
        {
            //start serwera 
            if (StartTerminalEventServerThread == null || !StartTerminalEventServerThread.IsAlive)
            {
                StartTerminalEventServerThread = null;
                StartTerminalEventServerThread = new Thread(_PedServices.StartECREventServer);
                StartTerminalEventServerThread.Start();
                // Join blocks the caller until StartECREventServer returns, so the event-waiting
                // thread below starts only after start-up has finished.
                StartTerminalEventServerThread.Join();
            }
            if (WaitEventThread == null || !WaitEventThread.IsAlive)
            {
                WaitEventThread = new Thread(_PedServices.WaitTerminalEvent);
                WaitEventThread.Start();
            }
        }

        public void certyfikat()
        {
            if (SetSSLCertificateThread == null || !SetSSLCertificateThread.IsAlive)
            {
                // PathIn is set before the thread starts so that SetSSLCertificate sees it; Join
                // makes certyfikat block until that call ends.
                _PedServices._SSLCertificatePublisher.PathIn = "C:\\TaltavioPinPad\\TerminalRoot.pem";
                SetSSLCertificateThread = null;
                SetSSLCertificateThread = new Thread(_PedServices.SetSSLCertificate);
                SetSSLCertificateThread.Start();
                SetSSLCertificateThread.Join();
            }
        }
    }
}
