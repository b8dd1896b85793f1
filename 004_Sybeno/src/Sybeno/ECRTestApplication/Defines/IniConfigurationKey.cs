/*
 * String constants naming the INI keys for the terminal IP address and certificate path.
 */
namespace Sybeno.ECRTestApplication.Defines
{
    internal struct IniConfigurationKey
    {
        public const string TERMINAL_IP_ADDRESS = "TerminalIPAddress";
        public const string SSL_CERT_PATH = "CertificationPath";        
    }
}
