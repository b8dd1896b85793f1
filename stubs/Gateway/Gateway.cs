// Stand-in for the e-dokumenty gateway, a server that can't be had here: a console program on HttpListener.
//   mono Gateway.exe http://127.0.0.1:8080/ folder
// At start it makes an RSA key pair and writes its certificate to folder/gateway.pem (BeltaVo's PublicKey).
//   POST api/Storage/InitUploadSigned  checks the XML signature, decrypts the AES key, answers the upload plan
//   PUT  blob/{reference}/{index}      stores one encrypted part, answers 201
//   POST api/Storage/FinishUpload      decrypts and joins the parts, unzips, compares the SHA-256 and records the outcome
//   GET  api/Storage/Status/{reference} answers the status, with the receipt (UPO) when the document checked out
// Any request for another host (as http_proxy) is answered 200, so that it stands for the internet.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Mono.Security.X509;
using Newtonsoft.Json;

namespace Gateway
{
    class Upload
    {
        public string Reference, FileName, Hash, FormCode, SystemCode;
        public byte[] Key, IV;
        public List<string> Parts = new List<string>();
        public int Code = 300;
        public string Description = "Dokument w trakcie przetwarzania";
        public string Upo = "";
    }

    static class Program
    {
        static readonly XNamespace Ns = "http://e-dokumenty.mf.gov.pl";
        static readonly Dictionary<string, Upload> uploads = new Dictionary<string, Upload>();
        static RSACryptoServiceProvider key;
        static string address, folder;

        static void Main(string[] args)
        {
            address = args[0].TrimEnd('/') + "/";
            folder = args[1];
            Directory.CreateDirectory(folder);
            key = new RSACryptoServiceProvider(2048);
            var builder = new X509CertificateBuilder(3)
            {
                SerialNumber = Guid.NewGuid().ToByteArray(), IssuerName = "CN=e-dokumenty stand-in", SubjectName = "CN=e-dokumenty stand-in",
                NotBefore = DateTime.UtcNow.AddDays(-1), NotAfter = DateTime.UtcNow.AddYears(5), SubjectPublicKey = key, Hash = "SHA256"
            };
            File.WriteAllText(Path.Combine(folder, "gateway.pem"), "-----BEGIN CERTIFICATE-----\n" +
                Convert.ToBase64String(builder.Sign(key), Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");

            var listener = new HttpListener();
            // Any host name, so that proxied requests for other hosts reach it too.
            listener.Prefixes.Add("http://+:" + new Uri(address).Port + "/");
            listener.Start();
            Console.WriteLine("Gateway listening at " + address);
            while (true)
            {
                var context = listener.GetContext();
                try { Handle(context); }
                catch (Exception ex) { Answer(context.Response, 500, ex.Message); }
            }
        }

        static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.Trim('/');
            Console.WriteLine(request.HttpMethod + " " + request.Url);
            if (!string.Equals(request.Url.Host, new Uri(address).Host, StringComparison.OrdinalIgnoreCase))
                Answer(context.Response, 200, "<html><body>ok</body></html>");
            else if (request.HttpMethod == "POST" && path == "api/Storage/InitUploadSigned")
                InitUpload(context);
            else if (request.HttpMethod == "PUT" && path.StartsWith("blob/"))
                PutBlob(context, path.Split('/'));
            else if (request.HttpMethod == "POST" && path == "api/Storage/FinishUpload")
                FinishUpload(context);
            else if (request.HttpMethod == "GET" && path.StartsWith("api/Storage/Status/"))
                Status(context, Uri.UnescapeDataString(path.Substring("api/Storage/Status/".Length)));
            else
                Answer(context.Response, 404, Error(404, "Nieznany adres"));
        }

        static void InitUpload(HttpListenerContext context)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd());
            var signature = (XmlElement)document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0];
            var signed = new SignedXml(document);
            if (signature == null || document.GetElementsByTagName("SignedProperties", "http://uri.etsi.org/01903/v1.3.2#").Count == 0)
            {
                Answer(context.Response, 400, Error(120, "Brak podpisu XAdES"));
                return;
            }
            signed.LoadXml(signature);
            if (!signed.CheckSignature())
            {
                Answer(context.Response, 400, Error(120, "Podpis nieprawidłowy"));
                return;
            }
            var xml = XDocument.Parse(document.OuterXml);
            var upload = new Upload { Reference = Guid.NewGuid().ToString("N") };
            try
            {
                upload.Key = key.Decrypt(Convert.FromBase64String(xml.Descendants(Ns + "EncryptionKey").Single().Value), false);
                // Mono's PKCS#1 decoding may pass a key encrypted for another certificate as bytes of
                // another length: an AES-256 key has 32.
                if (upload.Key.Length != 32) throw new CryptographicException();
            }
            catch (CryptographicException)
            {
                Answer(context.Response, 400, Error(210, "Nie można odszyfrować klucza AES"));
                return;
            }
            var documentElement = xml.Descendants(Ns + "Document").Single();
            upload.IV = Convert.FromBase64String(documentElement.Descendants(Ns + "IV").Single().Value);
            upload.FileName = documentElement.Element(Ns + "FileName").Value;
            upload.Hash = documentElement.Element(Ns + "HashValue").Value;
            upload.FormCode = documentElement.Element(Ns + "FormCode").Value;
            upload.SystemCode = (string)documentElement.Element(Ns + "FormCode").Attribute("systemCode");
            var files = documentElement.Descendants(Ns + "FileSignature")
                .OrderBy(f => int.Parse(f.Element(Ns + "OrdinalNumber").Value))
                .Select(f => new { Name = f.Element(Ns + "FileName").Value, Md5 = f.Element(Ns + "HashValue").Value }).ToList();
            upload.Parts.AddRange(files.Select(f => f.Name));
            uploads[upload.Reference] = upload;
            Directory.CreateDirectory(Path.Combine(folder, upload.Reference));
            File.WriteAllText(Path.Combine(folder, upload.Reference, "InitUpload.xml"), document.OuterXml);

            Answer(context.Response, 200, JsonConvert.SerializeObject(new
            {
                ReferenceNumber = upload.Reference,
                TimeoutInSec = 900,
                RequestToUploadFileList = files.Select((f, i) => new
                {
                    BlobName = f.Name,
                    FileName = f.Name,
                    Url = address + "blob/" + upload.Reference + "/" + i,
                    Method = "PUT",
                    HeaderList = new[] { new { Key = "Content-MD5", Value = f.Md5 }, new { Key = "x-ms-blob-type", Value = "BlockBlob" } }
                })
            }));
        }

        static void PutBlob(HttpListenerContext context, string[] path)
        {
            if (path.Length != 3 || !uploads.ContainsKey(path[1]))
            {
                Answer(context.Response, 404, Error(404, "Nieznany numer referencyjny"));
                return;
            }
            // The Content-MD5 and x-ms-blob-type headers that the upload plan asks for are not
            // checked here. Azure Blob storage's Put Blob, by contrast, refuses a body whose MD5
            // does not match the header, and a request without x-ms-blob-type, with 400.
            using (var file = File.Create(Path.Combine(folder, path[1], "part" + int.Parse(path[2]))))
                context.Request.InputStream.CopyTo(file);
            Answer(context.Response, 201, "");
        }

        static void FinishUpload(HttpListenerContext context)
        {
            var finish = JsonConvert.DeserializeAnonymousType(new StreamReader(context.Request.InputStream).ReadToEnd(),
                new { ReferenceNumber = "", AzureBlobNameList = new List<string>() });
            if (finish.ReferenceNumber == null || !uploads.TryGetValue(finish.ReferenceNumber, out var upload))
            {
                Answer(context.Response, 400, Error(404, "Nieznany numer referencyjny"));
                return;
            }
            try
            {
                var zip = new MemoryStream();
                using (var aes = new RijndaelManaged { Key = upload.Key, IV = upload.IV })
                    for (int i = 0; i < upload.Parts.Count; i++)
                    {
                        var encrypted = File.ReadAllBytes(Path.Combine(folder, upload.Reference, "part" + i));
                        var plain = aes.CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length);
                        zip.Write(plain, 0, plain.Length);
                    }
                zip.Position = 0;
                byte[] content;
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Read))
                using (var entry = archive.Entries.Single().Open())
                using (var copy = new MemoryStream())
                {
                    entry.CopyTo(copy);
                    content = copy.ToArray();
                }
                var hash = Convert.ToBase64String(SHA256.Create().ComputeHash(content));
                if (hash == upload.Hash)
                {
                    upload.Code = 200;
                    upload.Description = "Przetwarzanie dokumentu zakończone poprawnie, pobierz UPO";
                    upload.Upo = Receipt(upload);
                }
                else
                {
                    upload.Code = 409;
                    upload.Description = "Skrót dokumentu niezgodny z deklarowanym";
                }
            }
            catch (Exception ex) when (ex is IOException || ex is CryptographicException || ex is InvalidDataException || ex is InvalidOperationException)
            {
                upload.Code = 410;
                upload.Description = "Nie można odczytać przesłanych części: " + ex.Message;
            }
            Answer(context.Response, 200, "");
        }

        static string Receipt(Upload upload) =>
            new XDocument(new XDeclaration("1.0", "UTF-8", ""),
                new XElement(Ns + "Potwierdzenie",
                    new XElement(Ns + "NazwaPodmiotuPrzyjmujacego", "Bramka e-dokumenty (stand-in)"),
                    new XElement(Ns + "NumerReferencyjny", upload.Reference),
                    new XElement(Ns + "NazwaPliku", upload.FileName),
                    new XElement(Ns + "SkrotDokumentu", upload.Hash),
                    new XElement(Ns + "KodFormularza", upload.FormCode, new XAttribute("kodSystemowy", upload.SystemCode ?? "")),
                    new XElement(Ns + "DataPrzyjeciaDokumentu", DateTime.Now.ToString("s")))).ToString();

        static void Status(HttpListenerContext context, string reference)
        {
            if (!uploads.TryGetValue(reference, out var upload))
            {
                Answer(context.Response, 404, JsonConvert.SerializeObject(new { Code = 404, Description = "Brak dokumentu o numerze " + reference, Details = "", Upo = "", Timestamp = DateTime.Now.ToString("s") }));
                return;
            }
            Answer(context.Response, 200, JsonConvert.SerializeObject(new { upload.Code, upload.Description, Details = "", upload.Upo, Timestamp = DateTime.Now.ToString("s") }));
        }

        static string Error(int code, string message) => JsonConvert.SerializeObject(new { Code = code, Message = message });

        static void Answer(HttpListenerResponse response, int status, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = body.StartsWith("<") ? "text/html; charset=utf-8" : "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
