/*
 * Exercises three built tools: the 006 and 007 Wellalor validators, run with an XML file and
 * schema files, and the 008 Drarano transformer, run with a mode, an input, a stylesheet and an
 * optional output name. Results are judged by the files written next to the input: .OKxsd or
 * .bladXSD for validation, and the .html output with .OKxslt or .bladXSLT for transformation. Some
 * checks call the program classes in process, Wellalor.Xsd.Waliduj and Drarano.Xslt.Przeksztalc,
 * to see state carried across calls or the text they return.
 */
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>006 and 007 (XSD validation) and 008 (XSLT), run as the user runs them.</summary>
    public class XmlToolsTests
    {
        /// <summary>
        /// Root r holds any number of xs:int n elements, so 'x' and 'y' each break it and the bad
        /// file gives two errors.
        /// </summary>
        const string Schema = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='r'><xs:complexType><xs:sequence>" +
                              "<xs:element name='n' type='xs:int' maxOccurs='unbounded'/></xs:sequence></xs:complexType></xs:element></xs:schema>";
        /// <summary>
        /// A second schema in namespace urn:b that no test document uses, so passing it alongside
        /// must not change the outcome.
        /// </summary>
        const string Schema2 = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' targetNamespace='urn:b'><xs:element name='b' type='xs:string'/></xs:schema>";

        /// <summary>
        /// 006 and 007 each build an exe of this name in their own project folder.
        /// </summary>
        static string Wellalor(string part) => Build.Output(part, "Wellalor.exe");

        [Fact]
        public void Validation006AgainstSeveralSchemasWritesOkOrEveryErrorOrTheParserMessage()
        {
            using (var d = new TempDir())
            {
                d.Write("a.xsd", Schema); d.Write("b.xsd", Schema2);
                d.Write("ok.xml", "<r><n>1</n><n>2</n></r>");
                d.Write("bad.xml", "<r><n>x</n><n>y</n></r>");
                d.Write("mal.xml", "<r><n>");
                foreach (var f in new[] { "ok", "bad", "mal" })
                    Assert.Equal(0, Build.Run(d.Path, Wellalor("006_Wellalor"), f + ".xml a.xsd b.xsd").code);

                // The marker takes the input's name with .xml replaced by .OKxsd.
                Assert.Equal("Plik został zwalidowany poprawnie", File.ReadAllText(d["ok.OKxsd"]));
                Assert.False(File.Exists(d["ok.bladXSD"]));
                var errors = File.ReadAllText(d["bad.bladXSD"]);
                Assert.Contains("'x'", errors);
                Assert.Contains("'y'", errors);
                Assert.False(File.Exists(d["bad.OKxsd"]));
                // A malformed file yields the parser's message, which mentions the unclosed
                // elements.
                Assert.Contains("not closed", File.ReadAllText(d["mal.bladXSD"]));

                // Within one process, a failed file does not keep a later valid one from its marker.
                File.Delete(d["ok.OKxsd"]);
                // global:: is needed because inside this class the name Wellalor resolves to the
                // helper method above.
                global::Wellalor.Xsd.Waliduj(new[] { d["bad.xml"], d["a.xsd"] });
                // A valid file right after a failed one in the same process; its restored marker
                // shows no error state carries over.
                global::Wellalor.Xsd.Waliduj(new[] { d["ok.xml"], d["a.xsd"] });
                Assert.Equal("Plik został zwalidowany poprawnie", File.ReadAllText(d["ok.OKxsd"]));
            }
        }

        [Fact]
        public void Validation007WritesEveryError()
        {
            using (var d = new TempDir())
            {
                d.Write("a.xsd", Schema);
                d.Write("ok.xml", "<r><n>1</n></r>");
                d.Write("bad.xml", "<r><n>x</n><n>y</n></r>");
                d.Write("mal.xml", "<r><n>");
                // Exit codes are not checked here, unlike for 006.
                foreach (var f in new[] { "ok", "bad", "mal" })
                    Build.Run(d.Path, Wellalor("007_Wellalor"), f + ".xml a.xsd");

                Assert.Equal("Plik został zwalidowany poprawnie", File.ReadAllText(d["ok.OKxsd"]));
                var error = File.ReadAllText(d["bad.bladXSD"]);
                Assert.Contains("'y'", error);
                Assert.Contains("'x'", error);
                Assert.False(File.Exists(d["bad.OKxsd"]));
                Assert.Contains("not closed", File.ReadAllText(d["mal.bladXSD"]));
            }
        }

        [Fact]
        public void Transform008WritesTheHtmlAndTheMarker()
        {
            using (var d = new TempDir())
            {
                d.Write("in.xml", "<r><n>1</n><n>2</n></r>");
                d.Write("style.xsl", "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>" +
                                     "<xsl:template match='/'><html><body>n=<xsl:value-of select='count(//n)'/></body></html></xsl:template></xsl:stylesheet>");
                var exe = Build.Output("008_Drarano", "Drarano.exe");
                // Mode t1; the in-process test below shows mode t0 adding a line to the marker and
                // opening the page.
                Build.Run(d.Path, exe, "t1 in.xml style.xsl");
                Assert.Contains("n=2", File.ReadAllText(d["in.html"]));
                // Only the start is fixed, since other modes add their own line after it.
                Assert.StartsWith("Przeksztalcono plik", File.ReadAllText(d["in.OKxslt"]));

                // The fourth argument names the output, which need not exist yet.
                Build.Run(d.Path, exe, "t1 in.xml style.xsl out.html");
                Assert.Contains("n=2", File.ReadAllText(d["out.html"]));

                // Without it the output takes the input's name with .html, whatever the case of .xml.
                d.Write("up.XML", "<r><n>1</n></r>");
                // An uppercase .XML is still replaced by .html, and the input is left as written.
                Build.Run(d.Path, exe, "t1 up.XML style.xsl");
                Assert.Contains("n=1", File.ReadAllText(d["up.html"]));
                Assert.Equal("<r><n>1</n></r>", File.ReadAllText(d["up.XML"]));

                // The stylesheet may not read other files.
                d.Write("inny.xml", "<e>INNY</e>");
                // document() pointing at another file in the folder has to make the transform
                // fail.
                d.Write("doc.xsl", "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>" +
                                   "<xsl:template match='/'><p><xsl:value-of select=\"document('" + d["inny.xml"] + "')/e\"/></p></xsl:template></xsl:stylesheet>");
                // Called in process to get the returned text, which names the exception type; no
                // output file may be left behind.
                Assert.Contains("XslTransformException", Drarano.Xslt.Przeksztalc(new[] { "t1", d["in.xml"], d["doc.xsl"], d["doc.html"] }));
                Assert.False(File.Exists(d["doc.html"]));
            }
        }

        [Fact]
        public void Transform008InCallModeAlsoMarksItAndOpensThePage()
        {
            using (var d = new TempDir())
            {
                d.Write("in.xml", "<r/>");
                d.Write("style.xsl", "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:template match='/'><p>t0</p></xsl:template></xsl:stylesheet>");
                // This Mono cannot open a document, so the opening's failure is the answer.
                var answer = Drarano.Xslt.Przeksztalc(new[] { "t0", d["in.xml"], d["style.xsl"] });
                Assert.Contains("Win32Exception", answer);
                Assert.Contains("<p>t0</p>", File.ReadAllText(d["in.html"]));
                // Exact contents with \n line ends, whatever the platform newline.
                Assert.Equal("Przeksztalcono plik \nTryb z wywołaniem\n", File.ReadAllText(d["in.OKxslt"]));
            }
        }

        [Fact]
        public void Transform008OfAMalformedInputWritesTheParserMessage()
        {
            using (var d = new TempDir())
            {
                d.Write("in.xml", "<r><n>");
                // The stylesheet is valid, so the failure can come only from the malformed input.
                d.Write("style.xsl", "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'/>");
                Build.Run(d.Path, Build.Output("008_Drarano", "Drarano.exe"), "t1 in.xml style.xsl");
                Assert.Contains("not closed", File.ReadAllText(d["in.bladXSLT"]));
                // A failed transform leaves no success marker.
                Assert.False(File.Exists(d["in.OKxslt"]));
            }
        }
    }
}
