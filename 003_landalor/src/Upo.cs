/*
 * Checks the status of a submitted document by reading a reference number from a ".status" XML
 * file in the configured folder and querying a remote service with a client certificate from the
 * personal store. The returned code and description are then written back into that file. When the
 * code is 200, the returned receipt is also saved as ".upo", rendered to ".html" with the
 * configured XSLT, and that page is opened. SprawdzStatus drives every step and turns each failure
 * into a message string, so the caller only has to check for null.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using BeltaVo.Properties;
using Newtonsoft.Json;
using RestSharp;
using System.Security.Cryptography.X509Certificates;
using XadesNetLib.Utils.Certificates;

namespace landalor
{
    class Upo
    {
        public static string SprawdzStatus(string file)
        {
            // Only the name of the argument is kept, so "C:\x\doc.xml" is looked up as "<Upo
            // folder>\doc.xml.status" regardless of where the original file lies.
            file = Path.GetFileName(file);
            file = Settings.Default.Upo + "\\" + file + ".status";
            
            
            if (File.Exists(file))
            {
                var documentXml = XDocument.Load(file);

                var refId = PobierzRefId(documentXml);
                // This comparison depends on PobierzRefId returning exactly this text on failure.
                if (refId == "błąd")
                    return $"Plik {file} nie zawiera numeru referencyjnego";

                // The probe runs before any certificate lookup or request, so being offline gives
                // its own message instead of an exception text.
                if (SprawdzPolaczenieInternetowe())
                {
                    try
                    {
                        var statusrequest = PobierzStatus(refId);

                        if (statusrequest.Code == 200)
                        {
                            // The ".upo" and ".html" files are written before the status file is
                            // updated, so a later failure can leave them on disk while the
                            // ".status" file keeps its old values.
                            File.WriteAllText(file.Replace(".status", ".upo"),statusrequest.Upo);
                            
                            var html = TransformXMLToHTML(statusrequest.Upo,File.ReadAllText(Settings.Default.Xslt));
                            File.WriteAllText(file.Replace(".status",".html"),html);
                            // Opens the HTML file with the shell's default handler for that file
                            // type.
                            System.Diagnostics.Process.Start(file.Replace(".status",".html"));
                            
                            documentXml = OdswiezStatusDanychXml(statusrequest, documentXml);
                            
                            
                            
                            documentXml.Save(file);
                            
                        }
                        else
                        {
                            

                            // The status is written back for non-200 codes too, so the file
                            // records the latest reply whatever it was.
                            documentXml = OdswiezStatusDanychXml(statusrequest, documentXml);

                            documentXml.Save(file);
                        }

                        return null;
                       


                    }
                    catch (Exception e)
                    {
                        // Errors from the request, the JSON reply, file access, the XSLT or the
                        // save all end up here as their message text.
                        return e.Message;

                    }


                }
                else
                {
                    return "Brak połączenia z internetem";

                }



            }
            else
            {
                return $"Plik {file} nie istnieje";

            }


        }

        /// <summary>
        /// With no refId element, or more than one, the catch returns "błąd", which the caller
        /// reports instead of querying the server.
        /// </summary>
        private static string PobierzRefId(XDocument documentXml)
        {
            try
            { 
                // An absent element gives null, whose ToString call throws; two or more elements
                // make SingleOrDefault throw.
                return (from p in documentXml.Descendants()
                        where p.Name.LocalName == "refId"
                        select p.Value).SingleOrDefault().ToString();
            }
            catch
            {
                return "błąd";
            }

        }

        private static StatusRequest PobierzStatus(string referenceNumber)
        {
            // ------ Obsługa certyfikatu na bazie technik dostarczanych przez XadesNetLib 
            var x509Certificate2Collection = CertificatesHelper.GetCertificatesFrom(CertificateStore.My);
            // If no certificate subject contains the configured text, this empty certificate is
            // the one attached to the request.
            var validCertificate = new X509Certificate2();
            foreach (var certificate in x509Certificate2Collection)
            {
                // There is no break, so the last matching certificate in the store wins.
                if (certificate.Subject.Contains(Settings.Default.Certyfikat))
                    validCertificate = certificate;
            }

            var url = Settings.Default.Status + referenceNumber;
            var client = new RestClient(url);

            client.ClientCertificates = new X509CertificateCollection();
            client.ClientCertificates.Add(validCertificate);
            
            var request = new RestRequest(Method.GET);
            var response = client.Execute(request);

            // Only 503 becomes an exception; any other HTTP status reaches deserialization, and
            // the Code field inside the body decides the caller's branch.
            if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                throw new Exception("Serwis e-dokumenty.mf.gov.pl jest obecnie niedostępny. Spróbuj ponownie później");
            }

            return JsonConvert.DeserializeObject < StatusRequest >(response.Content);
        }
        private static XDocument OdswiezStatusDanychXml(StatusRequest req, XDocument documentXml )
        {
            // If Status is missing or repeated, the exception is swallowed and the document comes
            // back unchanged; if only StatusOpis fails, Status has already been overwritten.
            try {
                (from p in documentXml.Descendants()
                    where p.Name.LocalName == "Status"
                    select p).SingleOrDefault().Value = req.Code.ToString();
                
                (from p in documentXml.Descendants()
                    where p.Name.LocalName == "StatusOpis"
                    select p).SingleOrDefault().Value = req.Description;

                return documentXml;
                
            }
            catch {
                return documentXml;

            }
        }
        private static bool SprawdzPolaczenieInternetowe()
        {
            try
            {
                // The stream is opened and disposed without being read; any exception, such as a
                // DNS failure or timeout, counts as no connection.
                using (var client = new WebClient())
                using (client.OpenRead("http://www.google.com"))
                {
                   return true;
                }
            }
            catch
            {
                return false;

            }
        }

        private static string TransformXMLToHTML(string inputXml, string xsltString)
        {
            var transform = new XslCompiledTransform();
            using (var reader = XmlReader.Create(new StringReader(xsltString)))
            {
                transform.Load(reader);
            }
            var results = new StringWriter();
            using (var reader = XmlReader.Create(new StringReader(inputXml)))
            {
                // No XSLT arguments are passed; the output builds up in the StringWriter and is
                // returned as one string.
                transform.Transform(reader, null, results);
            }
            return results.ToString();
        }

    }
}
