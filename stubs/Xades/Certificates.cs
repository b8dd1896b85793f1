// Stand-in for XadesNetLib's certificate helper, which no package registry serves: only what BeltaVo and
// the two landalor programs call: the current user's personal store.
using System.Security.Cryptography.X509Certificates;

namespace XadesNetLib.Utils.Certificates
{
    public enum CertificateStore { My }

    public static class CertificatesHelper
    {
        public static X509Certificate2Collection GetCertificatesFrom(CertificateStore store)
        {
            var x509Store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            x509Store.Open(OpenFlags.ReadOnly);
            // A copy: under Mono, Close() empties the store's own collection.
            try { return new X509Certificate2Collection(x509Store.Certificates); }
            finally { x509Store.Close(); }
        }
    }
}
