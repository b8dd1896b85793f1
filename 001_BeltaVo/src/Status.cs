using System.Xml.Linq;
using System.IO;
using System.Net;

namespace BeltaVo
{
    class Status
    {
        XNamespace nameSpace = "http://schemas.xmlsoap.org/soap/envelope/";
        XNamespace nameSpace2 = "ns:refId";
        XNamespace nameSpace1 = "https://bramka.e-deklaracje.mf.gov.pl/xsd";
        XNamespace ns = "ns";


        /// <summary>
        /// Writes the read failure as a SOAP envelope at path. Only the Upo folder is created here;
        /// the folder of path must already exist.
        /// </summary>
        public void ZapiszBladDoPliku(string path, CannotReadInitUploadObjectException e, string referenceName = null)
        {
            //Zapisuje błąd odczytu obiektu InitUploadObject
            if (!Directory.Exists(Properties.Settings.Default.Upo))
            {
                Directory.CreateDirectory(Properties.Settings.Default.Upo);
            }

            // Status gets the numeric value and StatusOpis its text form.
            XDocument xml = new XDocument(
            new XDeclaration("1.0", "UTF-8", ""),
            new XElement(nameSpace + "Envelope",
            new XAttribute(XNamespace.Xmlns + "soapenv", nameSpace),
            new XElement(nameSpace + "Body",
               new XElement(nameSpace1 + "sendDocumentResponse",
                   new XAttribute(XNamespace.Xmlns + "ns", nameSpace1),
                       new XElement(nameSpace1 + "refId",
                            referenceName
                        ),
                       new XElement(nameSpace1 + "Status",
                            (int)e.Status
                        ),
                       new XElement(nameSpace1 + "StatusOpis",
                            e.Status
                        ),
                       new XElement(nameSpace1 +"Opis",
                            e.Message
                        )))));

            xml.Save(path);
        }

        /// <summary>
        /// Same envelope, holding only a Błąd element with the message.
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
            new XElement(nameSpace + "Envelope",
            new XAttribute(XNamespace.Xmlns + "soapenv", nameSpace),
            new XElement(nameSpace + "Body",
               new XElement(nameSpace1 + "sendDocumentResponse",
                   new XAttribute(XNamespace.Xmlns + "ns", nameSpace1),
                       new XElement(nameSpace1 + "Błąd",
                            error
                        )))));

            xml.Save(path);
        }

        /// <summary>
        /// Replaces any earlier status file for fileName; e.g. 404 gives Status 404 and StatusOpis
        /// NotFound. A null answer leaves Opis empty.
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
            new XElement(nameSpace + "Envelope",
            new XAttribute(XNamespace.Xmlns + "soapenv", nameSpace),
            new XElement(nameSpace + "Body",
               new XElement(nameSpace1 + "sendDocumentResponse",
                   new XAttribute(XNamespace.Xmlns + "ns", nameSpace1),
                   new XElement(nameSpace1+"refId",
                        referenceName),
                   new XElement(nameSpace1 +"Status",
                        (int)status),
                   new XElement(nameSpace1 +"StatusOpis",
                        status),
                   new XElement(nameSpace1 +"Opis",
                        answer)
                   ))));

            // With the default setting, fileName a.xml gives C:\taltavio2us\Upo\a.xml.status.
            string path = (Properties.Settings.Default.Upo + string.Format(@"\{0}.status", fileName)); 

            xml.Save(path);
        }

        /// <summary>
        /// Same .status file, built from a StatusRequest; Details and Timestamp are not written.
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
            new XElement(nameSpace + "Envelope",
            new XAttribute(XNamespace.Xmlns + "soapenv", nameSpace),
            new XElement(nameSpace + "Body",
               new XElement(nameSpace1 + "sendDocumentResponse",
                   new XAttribute(XNamespace.Xmlns + "ns", nameSpace1),
                   new XElement(nameSpace1 + "refId",
                        referenceName),
                   new XElement(nameSpace1 + "Status",
                        req.Code),
                   new XElement(nameSpace1 + "StatusOpis",
                        req.Description)
                 ))));

            string path = (Properties.Settings.Default.Upo + string.Format(@"\{0}.status", fileName));

            xml.Save(path);

            // The receipt goes to Upo\_{fileName} with no extension added; it is skipped only when
            // Upo is exactly empty.
            if(req.Upo!="")
            {
                File.WriteAllText(Properties.Settings.Default.Upo + string.Format(@"\_{0}", fileName), req.Upo);
            }
        }

    }
}
