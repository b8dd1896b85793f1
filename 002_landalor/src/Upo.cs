using System;
using System.Linq;
using System.Xml.Linq;
using XadesNetLib.Utils.Certificates;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Net.Http;

using System.Net.Http.Headers;



namespace landalor
{
    internal class Upo
    {
        /// <summary>
        /// Returns null on success or readable error text. Exceptions from the request, the XSLT
        /// step or the file writes become e.Message, while XDocument.Load runs outside the try, so
        /// its exceptions reach the caller.
        /// </summary>
        public static string SprawdzStatus(string file)

        {
         
            zapisz_do_temp("Start");


            file = Path.GetFileName(file);
            file = "c:\\taltavio2us\\upo\\"+ file+ ".status";

            zapisz_do_temp(file);
            zapisz_do_temp(Path.GetFileName(file));


            zapisz_do_temp("Plik SPRAWDZAM1 ");
          
            zapisz_do_temp("Plik SPRAWDZAM ");

            if (!File.Exists(file))
                return "Plik " + file + " nie istnieje";


            var documentXml = XDocument.Load(file);
 
            // PobierzRefId reports a missing or duplicated refId element with the sentinel string
            // "błąd".
            var refId = PobierzRefId(documentXml);
            if (refId == "błąd")
                return "Plik " + file + " nie zawiera numeru referencyjnego";


            zapisz_do_temp(refId);


            if (SprawdzPolaczenieInternetowe())
            {
                try
                {
                    var req = PobierzStatus(refId);

                    zapisz_do_temp("sprawdzam połaczenie internetowe");

                    if (req.Code == 200)
                    {
                        File.WriteAllText(file.Replace(".status", ".upo"), req.Upo);


                        // The relative name is resolved against the process's current working
                        // directory.
                        string xslt = File.ReadAllText("upo.xsl");

                        string transformedXml = TransformXMLToHTML(req.Upo, xslt);

                        File.WriteAllText(file.Replace(".status", ".html"), transformedXml);
                        Process.Start(file.Replace(".status", ".html"));

                        // The status file is updated only after the HTML has been written and
                        // opened, so a failing transform leaves Status and StatusOpis unchanged.
                        documentXml = OdswiezStatusDanychXml(req, documentXml);

                        documentXml.Save(file);
                    }
                    else
                    {
                        // Non-200 answers still record their code and description, so the file
                        // shows why no receipt was saved.
                        zapisz_do_temp("odswiezam status danych");
                        documentXml = OdswiezStatusDanychXml(req, documentXml);
                        documentXml.Save(file);
                    }

                    return null;
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }

            return "Brak połączenia z internetem";


        }

        /// <summary>
        /// Appends one line per message to TALTAVIO_UPO_LOG.LOG in the user's temp folder, but only
        /// while either debug marker file exists under c:\taltavio2us. Any I/O exception is
        /// swallowed, so logging never interrupts the status check.
        /// </summary>
        private static void zapisz_do_temp(string komunikat)
        {

            string Dir_TMP = Path.GetTempPath();
            string FileName= "TALTAVIO_UPO_LOG.LOG";
            string Path_Plik= Path.Combine(Dir_TMP,FileName);
            string Komunikat_Log = komunikat;

            try
            {

                if (File.Exists(@"c:\taltavio2us\debug.taltavio.upo.jpk") || File.Exists(@"c:\taltavio2us\debug.taltavio.upo.jpk.txt"))
                {

                    if (!File.Exists(Path_Plik))
                    {
                        File.WriteAllText(Path_Plik, Komunikat_Log + Environment.NewLine);
                    }

                    else
                    {
                        File.AppendAllText(Path_Plik, Komunikat_Log + Environment.NewLine);
                    }

                }
            }
            catch (Exception)
            { }
          

        }

        /// <summary>
        /// SingleOrDefault matches refId by local name in any namespace. Two or more matches throw,
        /// and no match yields null, which throws at ToString, so both cases return "błąd".
        /// </summary>
        private static string PobierzRefId(XDocument documentXml)
        {
            try
            {
                var refIdEtements = documentXml.Descendants();

                var r = refIdEtements
         .Where(p => p.Name.LocalName == "refId")
         .Select(p => p.Value)
         .SingleOrDefault();

                return r.ToString();

            }
            catch (Exception)
            {
                return "błąd";
            }

          
        }

        /// <summary>
        /// Scans the personal certificate store for subjects containing CN=e-dokumenty.mf.gov.pl.
        /// The last match wins, and if none matches, the empty X509Certificate2 remains and is
        /// logged.
        /// </summary>
        private static StatusRequest PobierzStatus(string referenceNumber)
        {


            zapisz_do_temp("Pobieram_status_ceryfikat0: ");

            zapisz_do_temp("Pobieram_status_ceryfikat1: CN=e-dokumenty.mf.gov.pl");

            var certificates = CertificatesHelper.GetCertificatesFrom(CertificateStore.My);

            zapisz_do_temp("Pobieram_status_ceryfikat2: CN=e-dokumenty.mf.gov.pl");

            var certificate = new X509Certificate2();

            zapisz_do_temp("Pobieram_status_ceryfikat3: CN=e-dokumenty.mf.gov.pl");


            foreach (X509Certificate2 item in certificates)
            {

                zapisz_do_temp("znalazłem certyfikat : CN=e-dokumenty.mf.gov.pl");

                if (item.Subject.Contains("CN=e-dokumenty.mf.gov.pl"))
                {
                    certificate = item;
                    zapisz_do_temp("znalazłem certyfikat 1: CN=e-dokumenty.mf.gov.pl");

                }

            }

            zapisz_do_temp("Pobieram_status_ceryfikat koniec");

            zapisz_do_temp(certificate.ToString());

            zapisz_do_temp(referenceNumber);

            // The reference number is appended directly to the Status setting, so the setting has
            // to end with whatever separator the service expects.
            string url = BeltaVo.Properties.Settings.Default.Status + referenceNumber;


            zapisz_do_temp("Uzywam HTTP2");

            JSON_HTTP2 http = new JSON_HTTP2();
            http.Wykonaj(url);

            zapisz_do_temp("pobieram status nowy");
           

            // A null or empty body deserializes to null, which makes the Description log line
            // throw; an answer without a description is logged as an empty line.
            StatusRequest status = JsonConvert.DeserializeObject<StatusRequest>(http.odpowiedz);

            zapisz_do_temp(status.Description);
            zapisz_do_temp(status.Code.ToString());






            zapisz_do_temp("wychodze z funkcji");
            return status;

        }

        /// <summary>
        /// Writes Code into the one element named Status and Description into StatusOpis, matching
        /// local names in any namespace. If either is missing or duplicated, the exception is
        /// caught and the document is returned as it stands.
        /// </summary>
        private static XDocument OdswiezStatusDanychXml(StatusRequest req, XDocument documentXml)
        {
            try
            {
                var StatusElement = documentXml.Descendants()
                    .Where(p => p.Name.LocalName == "Status")
                    .SingleOrDefault();

                // Status is assigned before StatusOpis is looked up, so a missing StatusOpis
                // leaves Status already changed.
                StatusElement.Value = req.Code.ToString();

                var OpisElement = documentXml.Descendants()
                    .Where(p => p.Name.LocalName == "StatusOpis")
                    .SingleOrDefault();

                OpisElement.Value = req.Description;

                return documentXml;


            }
            catch (Exception)
            {
                return documentXml;
            }
         

           
          
        }

        /// <summary>
        /// Only constructs and disposes a WebClient, which sends no request. It returns false only
        /// if that construction throws, so offline failures surface as exceptions from
        /// PobierzStatus.
        /// </summary>
        static bool SprawdzPolaczenieInternetowe()
        { zapisz_do_temp("Sprawdzam połaczenie 0");
            try
            {
                zapisz_do_temp("Sprawdzam połaczenie ");
                using (var client = new WebClient())
                    return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Compiles the stylesheet from a string and applies it to the receipt XML, collecting the
        /// output in memory. Default XmlReaderSettings prohibit DTDs, so an input or stylesheet
        /// with a DOCTYPE throws.
        /// </summary>
        static string TransformXMLToHTML(string inputXml, string xsltString)
        {
            XslCompiledTransform transform = new XslCompiledTransform();

            using (XmlReader reader = XmlReader.Create(new StringReader(xsltString)))
            {
                transform.Load(reader);
            }
            StringWriter results = new StringWriter();
            using (XmlReader reader = XmlReader.Create(new StringReader(inputXml)))
            {
                transform.Transform(reader, null, results);
            }
            return results.ToString();
        }

    
     
    }
}
