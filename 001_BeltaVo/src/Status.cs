/*
 * Writes status and error results as SOAP-style envelope XML files. Every method first creates the
 * configured Upo folder if it is missing. The two ZapiszBladDoPliku overloads save to the path the
 * caller gives. The two ZapiszStatusDoXml overloads save to Upo\{fileName}.status instead. The
 * StatusRequest overload also writes the returned UPO text beside that file. All outputs share the
 * same two namespaces, so readers see one shape of sendDocumentResponse.
 */
using System.Xml.Linq;
using System.IO;
using System.Net;

namespace BeltaVo
{
    class Status
    {
        /// <summary>
        /// Shared by every writer, so every file uses the same envelope and response element names.
        /// </summary>
        XNamespace soapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        XNamespace responseNamespace = "https://bramka.e-deklaracje.mf.gov.pl/xsd";


        /// <summary>
        /// Writes the exception's status as a number in Status and as text in StatusOpis, with its
        /// message in Opis. If referenceName is null, refId is left as an empty element. The Upo
        /// folder is created here even though the file is saved to path.
        /// </summary>
        public void ZapiszBladDoPliku(string path, CannotReadInitUploadObjectException e, string referenceName = null)
        {
            //Zapisuje błąd odczytu obiektu InitUploadObject
            if (!Directory.Exists(Properties.Settings.Default.Upo))
            {
                Directory.CreateDirectory(Properties.Settings.Default.Upo);
            }

            XDocument xml = new XDocument(
            new XDeclaration("1.0", "UTF-8", ""),
            new XElement(soapNamespace + "Envelope",
            new XAttribute(XNamespace.Xmlns + "soapenv", soapNamespace),
            new XElement(soapNamespace + "Body",
               new XElement(responseNamespace + "sendDocumentResponse",
                   new XAttribute(XNamespace.Xmlns + "ns", responseNamespace),
                       new XElement(responseNamespace + "refId",
                            referenceName
                        ),
                       new XElement(responseNamespace + "Status",
                            (int)e.Status
                        ),
                       new XElement(responseNamespace + "StatusOpis",
                            e.Status
                        ),
                       new XElement(responseNamespace +"Opis",
                            e.Message
                        )))));

            xml.Save(path);
        }

        /// <summary>
        /// Plain-text variant: the response holds only a Błąd element with the message, with no
        /// refId or status fields.
        /// </summary>
        public void ZapiszBladDoPliku(string path, string error)
        {
            //Zapisywanie błędu
            if (!Directory.Exists(Properties.Settings.Default.Upo))
            {
                Directory.CreateDirectory(Properties.Settings.Default.Upo);
            }

            XDocument xml = new XDocument(
            new XDeclaration("1.0", "UTF-8", ""),
            new XElement(soapNamespace + "Envelope",
            new XAttribute(XNamespace.Xmlns + "soapenv", soapNamespace),
            new XElement(soapNamespace + "Body",
               new XElement(responseNamespace + "sendDocumentResponse",
                   new XAttribute(XNamespace.Xmlns + "ns", responseNamespace),
                       new XElement(responseNamespace + "Błąd",
                            error
                        )))));

            xml.Save(path);
        }

        /// <summary>
        /// Status gets the numeric HTTP code and StatusOpis gets the enum name; for example,
        /// HttpStatusCode.OK gives 200 and OK. A null answer leaves Opis empty.
        /// </summary>
        public void ZapiszStatusDoXml(string fileName, HttpStatusCode status, string referenceName, string answer = null)
        {
            //Zapisywanie statusu
            if (!Directory.Exists(Properties.Settings.Default.Upo))
            {
                Directory.CreateDirectory(Properties.Settings.Default.Upo);
            }

            XDocument xml = new XDocument(
            new XDeclaration("1.0", "UTF-8", ""),
            new XElement(soapNamespace + "Envelope",
            new XAttribute(XNamespace.Xmlns + "soapenv", soapNamespace),
            new XElement(soapNamespace + "Body",
               new XElement(responseNamespace + "sendDocumentResponse",
                   new XAttribute(XNamespace.Xmlns + "ns", responseNamespace),
                   new XElement(responseNamespace+"refId",
                        referenceName),
                   new XElement(responseNamespace +"Status",
                        (int)status),
                   new XElement(responseNamespace +"StatusOpis",
                        status),
                   new XElement(responseNamespace +"Opis",
                        answer)
                   ))));

            // With the default setting, fileName a.xml gives C:\taltavio2us\Upo\a.xml.status.
            string path = (Properties.Settings.Default.Upo + string.Format(@"\{0}.status", fileName)); 

            xml.Save(path);
        }

        /// <summary>
        /// Uses the code and description carried by req rather than an HTTP status, and has no Opis
        /// element.
        /// </summary>
        public void ZapiszStatusDoXml(StatusRequest req,string fileName, string referenceName)
        {
            //Zapisywanie statusu
            if (!Directory.Exists(Properties.Settings.Default.Upo))
            {
                Directory.CreateDirectory(Properties.Settings.Default.Upo);
            }

            XDocument xml = new XDocument(
            new XDeclaration("1.0", "UTF-8", ""),
            new XElement(soapNamespace + "Envelope",
            new XAttribute(XNamespace.Xmlns + "soapenv", soapNamespace),
            new XElement(soapNamespace + "Body",
               new XElement(responseNamespace + "sendDocumentResponse",
                   new XAttribute(XNamespace.Xmlns + "ns", responseNamespace),
                   new XElement(responseNamespace + "refId",
                        referenceName),
                   new XElement(responseNamespace + "Status",
                        req.Code),
                   new XElement(responseNamespace + "StatusOpis",
                        req.Description)
                 ))));

            string path = (Properties.Settings.Default.Upo + string.Format(@"\{0}.status", fileName));

            xml.Save(path);

            // The UPO text is written only when it is not the empty string. For fileName a.xml it
            // goes to the Upo folder as _a.xml, next to a.xml.status.
            if(req.Upo!="")
            {
                File.WriteAllText(Properties.Settings.Default.Upo + string.Format(@"\_{0}", fileName), req.Upo);
            }
        }

    }
}
