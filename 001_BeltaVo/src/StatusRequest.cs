/*
 * Carries a status result. ZapiszStatusDoXml writes its Code, Description and, when not empty,
 * Upo.
 */
using System.Security.Cryptography.X509Certificates;

namespace BeltaVo
{
    public class StatusRequest 
    {
        public int Code { get; set; }
        public string Description { get; set; }
        public string Details { get; set; }
        public string Upo { get; set; }
        public string Timestamp { get; set; }
    }
}
