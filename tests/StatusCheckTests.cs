using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using landalor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// What the tests of 002's and 003's status check share: the gateway stand-in as BeltaVo's Status address,
    /// a working folder of their own holding that program's upo.xsl, and the job's test. Compiled into each
    /// test assembly, where landalor is that assembly's program.
    /// </summary>
    public abstract class StatusCheckTests : IDisposable
    {
        protected readonly GatewayFixture gateway;
        protected readonly TempDir d = new TempDir();
        readonly IDisposable folder;
        readonly string upoFolder;

        /// <summary>The record of jpk.xml, in the folder (a literal name prefix) where the program reads it.</summary>
        protected string Record => upoFolder + "jpk.xml.status";

        protected StatusCheckTests(GatewayFixture gateway, string part, string upoFolder)
        {
            this.gateway = gateway;
            this.upoFolder = upoFolder;
            BeltaVo.Properties.Settings.Default["Status"] = gateway.Address + "api/Storage/Status/";
            File.Copy(Build.Output(part, "upo.xsl"), d["upo.xsl"]);
            folder = d.AsWorkingFolder();
        }

        public void Dispose()
        {
            folder.Dispose();
            d.Dispose();
        }

        [Fact]
        public void WritesTheReceiptAndItsPageForAnAcceptedDocument()
        {
            var record = gateway.SentRecord();
            d.Write(Record, record);
            Upo.SprawdzStatus("jpk.xml");

            var upo = File.ReadAllText(d[upoFolder + "jpk.xml.upo"]);
            Assert.Contains(Field(record, "refId"), upo);
            Assert.Contains("<NazwaPliku>jpk.xml</NazwaPliku>", upo);
            var page = File.ReadAllText(d[upoFolder + "jpk.xml.html"]);
            Assert.Contains("Urzędowe Poświadczenie Odbioru", page);
            Assert.Contains(Field(record, "refId"), page);
        }

        protected static string Field(string record, string name) => XDocument.Parse(record).Descendants().Single(e => e.Name.LocalName == name).Value;
    }
}
