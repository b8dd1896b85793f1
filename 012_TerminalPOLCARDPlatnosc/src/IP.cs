using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Terminal_POLCARD_Platnosc
{
    /// <summary>
    /// This machine's IPv4 address, shown on the form.
    /// </summary>
    class IP
    {
        public string IP_Adress()
        {
            var adres = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return adres == null ? "" : adres.ToString();
        }
    }
}
