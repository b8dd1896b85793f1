/*
 * Tests the JPK sending program both end to end and in parts. Two tests run the built program
 * through the shared GatewayFixture in a throwaway TempDir, then check which files it removed,
 * archived, renamed or recorded. Three tests call PrepareDocument and Status directly. Paths such
 * as C:\taltavio2us\Upo are literal file names inside the temp folder, with the backslashes part
 * of the name. The class joins the Gateway collection, so it shares one gateway process and
 * certificate store with the other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using BeltaVo;
using Xunit;

namespace Tests
{
    /// <summary>001: sending JPK files to the gateway stand-in, and the rules the send rests on.</summary>
    [Collection("Gateway")]
    public class BeltaVoTests
    {
        /// <summary>
        /// The smallest JPK_VAT document the tests send: a header with the form code, its system
        /// code and schema version, and one NIP.
        /// </summary>
        const string Jpk = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><JPK xmlns=\"http://jpk.mf.gov.pl/wzor/2017/11/13/1113/\"><Naglowek>" +
                           "<KodFormularza kodSystemowy=\"JPK_VAT (3)\" wersjaSchemy=\"1-1\">JPK_VAT</KodFormularza></Naglowek><Podmiot1><NIP>1234567890</NIP></Podmiot1></JPK>";
        /// <summary>
        /// The namespace of the request and receipt elements that are looked up by qualified name;
        /// lookups by LocalName match whatever the namespace.
        /// </summary>
        static readonly XNamespace Mf = "http://e-dokumenty.mf.gov.pl";
        readonly GatewayFixture gateway;

        /// <summary>
        /// xUnit passes in the single GatewayFixture of the Gateway collection.
        /// </summary>
        public BeltaVoTests(GatewayFixture gateway) { this.gateway = gateway; }

        // Read as a file: XDocument.Load would take a literal name holding backslashes for a URI.
        static XDocument Xml(string path) => XDocument.Parse(File.ReadAllText(path));

        [Fact]
        public void SendsEveryJpkInTheFolderAndRecordsTheReceipt()
        {
            using (var d = new TempDir())
            {
                // This folder is given as the program's JPK folder, and every file in it is sent.
                Directory.CreateDirectory(d["jpk"]);
                d.Write("jpk/a.xml", Jpk);
                // The gateway's own public key is used, so the gateway can read the AES key and
                // accepts the upload.
                gateway.RunBeltaVo(d, "JPK", d["jpk"], gateway.Pem);

                // On success the source file is gone and exactly one archived copy exists, named
                // a. plus a suffix.
                Assert.False(File.Exists(d["jpk/a.xml"]));
                Assert.Single(Directory.GetFiles(d.Path, @"C:\taltavio2us\Archiwum\a.*"));
                // The .status record holds status 200 and the refId that ties it to the receipt
                // saved as _a.xml.
                var record = Xml(d[@"C:\taltavio2us\Upo\a.xml.status"]);
                Assert.Equal("200", record.Descendants().Single(e => e.Name.LocalName == "Status").Value);
                var refId = record.Descendants().Single(e => e.Name.LocalName == "refId").Value;
                var upo = Xml(d[@"C:\taltavio2us\Upo\_a.xml"]);
                Assert.Equal(refId, upo.Root.Element(Mf + "NumerReferencyjny").Value);
                Assert.Equal("a.xml", upo.Root.Element(Mf + "NazwaPliku").Value);
                // The request the gateway accepted names the one encrypted part with its suffix.
                var request = Xml(Path.Combine(gateway.Dir["gw"], refId, "InitUpload.xml"));
                // A part name is the base name, a three-digit part number starting at 000, and
                // .xml.zip.
                Assert.Equal("a-000.xml.zip", request.Descendants(Mf + "FileSignature").Single().Element(Mf + "FileName").Value);
                Assert.Equal("JPK", request.Root.Element(Mf + "DocumentType").Value);
                // The XAdES properties name the signature they qualify by its id.
                var signature = request.Root.Elements().Single(e => e.Name.LocalName == "Signature");
                Assert.NotEmpty((string)signature.Attribute("Id"));
                var target = (string)signature.Descendants().Single(e => e.Name.LocalName == "QualifyingProperties").Attribute("Target");
                Assert.Equal("#" + (string)signature.Attribute("Id"), target);
            }
        }

        [Fact]
        public void ARefusedUploadOrAFailedArchivingLeavesNiewyslaneAndTheBladRecord()
        {
            using (var d = new TempDir())
            {
                // The key is encrypted for another certificate, so the gateway cannot read it and refuses.
                // One named file is taken from the default JPKsFolder: the literal name C:\taltavio2us\b.xml.
                d.Write(@"C:\taltavio2us\b.xml", Jpk);
                // A null folder keeps the config's default JPK folder, and the arguments name one
                // file; user.pem is not the gateway's key.
                var output = gateway.RunBeltaVo(d, "JPK b.xml", null, gateway.Dir["user.pem"]);

                Assert.False(File.Exists(d[@"C:\taltavio2us\b.xml"]));
                // The failure message lists the temp folder's entries and the program output.
                Assert.True(File.Exists(d[@"C:\taltavio2us\b.niewyslane"]), string.Join(" ", Directory.GetFileSystemEntries(d.Path)) + output);
                // The .blad record carries status 400 and the gateway's text about the AES key.
                var blad = Xml(d[@"C:\taltavio2us\b.blad"]);
                Assert.Equal("400", blad.Descendants().Single(e => e.Name.LocalName == "Status").Value);
                Assert.Contains("Nie można odszyfrować klucza AES", blad.Descendants().Single(e => e.Name.LocalName == "Opis").Value);
            }
            using (var d = new TempDir())
            {
                // The upload is accepted, but the archive already holds the file's names for the next minutes.
                Directory.CreateDirectory(d["jpk"]);
                d.Write("jpk/c.xml", Jpk);
                // Every archive name from now to 300 seconds ahead, one per second in ddMMyyHHmmss
                // form, is created, so archiving finds its name taken.
                for (int s = 0; s < 300; s++)
                    d.Write(@"C:\taltavio2us\Archiwum\c." + DateTime.Now.AddSeconds(s).ToString("ddMMyyHHmmss"), "");
                gateway.RunBeltaVo(d, "JPK", d["jpk"], gateway.Pem);

                // The upload succeeded, but the failed archiving still leaves .niewyslane and
                // .blad next to the source.
                Assert.False(File.Exists(d["jpk/c.xml"]));
                Assert.True(File.Exists(d["jpk/c.niewyslane"]));
                Assert.True(File.Exists(d["jpk/c.blad"]));
            }
        }

        [Fact]
        public void SplitsIntoPartsOfTheGivenSizeWithAShorterLastOne()
        {
            // 25 bytes in parts of 10 give 0..9, 10..19 and 20..24, so the last part starts with
            // byte 20 and holds 5 bytes; an empty array gives no parts.
            var parts = new PrepareDocument().PodzielTabliceBytow(Enumerable.Range(0, 25).Select(i => (byte)i).ToArray(), 10);
            Assert.Equal(new[] { 10, 10, 5 }, parts.Select(p => p.Length));
            Assert.Equal(20, parts[2][0]);
            Assert.Empty(new PrepareDocument().PodzielTabliceBytow(new byte[0], 10));
        }

        [Fact]
        public void TheInitUploadRequestDescribesTheDocumentAndEachPartInOrder()
        {
            // Two parts with distinct sizes and digests, so the check can see that they keep list
            // order.
            var parts = new List<AES256>
            {
                new AES256 { fileName = "a-000.xml.zip", fileSize = "16", MD5 = "bWQ1YQ==" },
                new AES256 { fileName = "a-001.xml.zip", fileSize = "32", MD5 = "bWQ1Yg==" }
            };
            var code = new SystemCode { Code = "JPK_VAT (3)", SchemaVersion = "1-1", Value = "JPK_VAT" };
            // Every string argument is distinct, so an assertion on where each lands catches any
            // two that trade places.
            var xml = new PrepareDocument().UtworzXmlZadania("a2V5", code, "a.xml", "aGFzaA==", "100", parts, "aXY=", "JPKAH");

            var document = xml.Root.Element(Mf + "DocumentList").Element(Mf + "Document");
            Assert.Equal("JPKAH", xml.Root.Element(Mf + "DocumentType").Value);
            Assert.Equal("a2V5", xml.Root.Element(Mf + "EncryptionKey").Value);
            Assert.Equal("JPK_VAT (3)", (string)document.Element(Mf + "FormCode").Attribute("systemCode"));
            Assert.Equal("aGFzaA==", document.Element(Mf + "HashValue").Value);
            var list = document.Element(Mf + "FileSignatureList");
            // filesNumber counts the parts; OrdinalNumber numbers them from 1, while the file
            // names number them from 000.
            Assert.Equal("2", (string)list.Attribute("filesNumber"));
            Assert.Equal("aXY=", list.Descendants(Mf + "IV").Single().Value);
            var signatures = list.Elements(Mf + "FileSignature").ToList();
            Assert.Equal(new[] { "1", "2" }, signatures.Select(s => s.Element(Mf + "OrdinalNumber").Value));
            Assert.Equal(new[] { "a-000.xml.zip", "a-001.xml.zip" }, signatures.Select(s => s.Element(Mf + "FileName").Value));
            Assert.Equal("bWQ1Yg==", signatures[1].Element(Mf + "HashValue").Value);
        }

        [Fact]
        public void StatusWritersRecordTheAnswerTheReceiptAndTheFailure()
        {
            // Makes the temp folder current, because the writers put their output under the
            // literal name C:\taltavio2us\Upo.
            using (var d = new TempDir())
            using (d.AsWorkingFolder())
            {
                var status = new Status();
                // A 200 answer writes the .status record with refId, code and description in that
                // order, and writes the receipt text verbatim as _a.xml.
                status.ZapiszStatusDoXml(new StatusRequest { Code = 200, Description = "OK", Upo = "<Potwierdzenie/>" }, "a.xml", "ref1");
                var record = Xml(d[@"C:\taltavio2us\Upo\a.xml.status"]);
                Assert.Equal(new[] { "ref1", "200", "OK" }, record.Descendants().Where(e => !e.HasElements).Select(e => e.Value));
                Assert.Equal("<Potwierdzenie/>", File.ReadAllText(d[@"C:\taltavio2us\Upo\_a.xml"]));

                // When the receipt is left empty, no _b.xml is written.
                status.ZapiszStatusDoXml(new StatusRequest { Code = 300, Description = "W trakcie", Upo = "" }, "b.xml", "ref2");
                Assert.False(File.Exists(d[@"C:\taltavio2us\Upo\_b.xml"]));

                // The HttpStatusCode overload records the number and the enum name, 404 and
                // NotFound, and then the description.
                status.ZapiszStatusDoXml("c.xml", HttpStatusCode.NotFound, "ref3", "brak");
                var notFound = Xml(d[@"C:\taltavio2us\Upo\c.xml.status"]);
                Assert.Equal(new[] { "ref3", "404", "NotFound", "brak" }, notFound.Descendants().Where(e => !e.HasElements).Select(e => e.Value));

                // ZapiszBladDoPliku writes to exactly the path given, with the message in a Błąd
                // element.
                status.ZapiszBladDoPliku(d["c.blad"], "zepsuty klucz");
                Assert.Equal("zepsuty klucz", Xml(d["c.blad"]).Descendants().Single(e => e.Name.LocalName == "Błąd").Value);
            }
        }
    }
}
