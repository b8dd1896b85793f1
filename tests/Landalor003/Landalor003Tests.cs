using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using landalor;
using Xunit;

namespace Tests
{
    /// <summary>003: the receipt status check through BeltaVo's settings, with the gateway stand-in as http_proxy.</summary>
    [Collection("Gateway")]
    public class Landalor003Tests : StatusCheckTests
    {
        public Landalor003Tests(GatewayFixture gateway) : base(gateway, "003_landalor", @"C:\taltavio2us\Upo\")
        {
            // The connection check reads http://www.google.com, which the gateway answers as the proxy.
            Environment.SetEnvironmentVariable("http_proxy", gateway.Address);
            Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1");
        }

        [Fact]
        public void AnUnknownReferenceRefreshesOnlyTheRecordAndAMissingRecordIsReported()
        {
            // The gateway does not know the reference and answers its error status, which is recorded.
            d.Write(Record, "<Envelope><refId>nieznany</refId><Status>200</Status><StatusOpis>OK</StatusOpis></Envelope>");
            Assert.Null(Upo.SprawdzStatus("jpk.xml"));
            var record = File.ReadAllText(d[Record]);
            Assert.Equal("404", Field(record, "Status"));
            Assert.Contains("nieznany", Field(record, "StatusOpis"));
            Assert.False(File.Exists(d[@"C:\taltavio2us\Upo\jpk.xml.upo"]));

            Assert.Equal(@"Plik C:\taltavio2us\Upo\brak.xml.status nie istnieje", Upo.SprawdzStatus("brak.xml"));
        }

        [Fact]
        public void AnUnavailableGatewayIsReported()
        {
            d.Write(Record, gateway.SentRecord());
            using (var server = new FixedAnswerServer(503, ""))
            {
                BeltaVo.Properties.Settings.Default["Status"] = server.Address;
                Assert.Equal("Serwis e-dokumenty.mf.gov.pl jest obecnie niedostępny. Spróbuj ponownie później", Upo.SprawdzStatus("jpk.xml"));
            }
            Assert.Equal("200", Field(File.ReadAllText(d[Record]), "Status"));
        }
    }
}
