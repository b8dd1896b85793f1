/*
 * Tests the receipt status check, starting from the .status record that a real send through the
 * shared Gateway fixture produced. A FixedAnswerServer answering code 300 shows that a non-200
 * answer rewrites only Status and StatusOpis and writes no .upo file. The lower-case folder given
 * to the base class appears word for word in the messages for a missing record and for a missing
 * refId.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using landalor;
using Xunit;

namespace Tests
{
    /// <summary>002: the receipt status check, from the record BeltaVo wrote, against the gateway stand-in.</summary>
    [Collection("Gateway")]
    public class Landalor002Tests : StatusCheckTests
    {
        public Landalor002Tests(GatewayFixture gateway) : base(gateway, "002_landalor", @"c:\taltavio2us\upo\") { }

        [Fact]
        public void AnotherCodeRefreshesOnlyTheRecordAndAMissingRecordOrRefIdIsReported()
        {
            d.Write(Record, gateway.SentRecord());
            using (var server = new FixedAnswerServer(200, "{\"Code\":300,\"Description\":\"W trakcie\",\"Upo\":\"\"}"))
            {
                // The status URL setting points at the fixed-answer server for this check only.
                BeltaVo.Properties.Settings.Default["Status"] = server.Address;
                Assert.Null(Upo.SprawdzStatus("jpk.xml"));
            }
            var record = File.ReadAllText(d[Record]);
            Assert.Equal("300", Field(record, "Status"));
            Assert.Equal("W trakcie", Field(record, "StatusOpis"));
            Assert.False(File.Exists(d[@"c:\taltavio2us\upo\jpk.xml.upo"]));

            Assert.Equal(@"Plik c:\taltavio2us\upo\brak.xml.status nie istnieje", Upo.SprawdzStatus("brak.xml"));

            // Without a refId the gateway is not asked: the record's lack is reported and the record stays.
            d.Write(@"c:\taltavio2us\upo\bez.xml.status", "<Envelope><Status>200</Status><StatusOpis>OK</StatusOpis></Envelope>");
            // The setting points back at the gateway, to show that the gateway is not asked when
            // the record has no refId.
            BeltaVo.Properties.Settings.Default["Status"] = gateway.Address + "api/Storage/Status/";
            Assert.Equal(@"Plik c:\taltavio2us\upo\bez.xml.status nie zawiera numeru referencyjnego", Upo.SprawdzStatus("bez.xml"));
            Assert.Equal("200", Field(File.ReadAllText(d[@"c:\taltavio2us\upo\bez.xml.status"]), "Status"));
        }
    }
}
