using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Tests
{
    /// <summary>
    /// What the tests of 002's and 003's status check share: the gateway stand-in as BeltaVo's Status address,
    /// and a working folder of their own holding that program's upo.xsl.
    /// </summary>
    public abstract class StatusCheckTests : IDisposable
    {
        protected readonly GatewayFixture gateway;
        protected readonly TempDir d = new TempDir();
        readonly IDisposable folder;

        protected StatusCheckTests(GatewayFixture gateway, string part)
        {
            this.gateway = gateway;
            BeltaVo.Properties.Settings.Default["Status"] = gateway.Address + "api/Storage/Status/";
            File.Copy(Build.Output(part, "upo.xsl"), d["upo.xsl"]);
            folder = d.AsWorkingFolder();
        }

        public void Dispose()
        {
            folder.Dispose();
            d.Dispose();
        }

        protected static string Field(string record, string name) => XDocument.Parse(record).Descendants().Single(e => e.Name.LocalName == name).Value;
    }
}
