/*
 * Command-line entry point that uploads XML files from the JPKsFolder setting, either the one
 * named in args[1] or every *.xml file there. For each file, WyslijJPK hashes, compresses, splits,
 * encrypts and MD5-hashes the content, then builds and signs the request document. It then calls
 * InitUploadSigned, PutBlob and FinishUpload, archives the file and asks for its status. The
 * static Cryptography instance is shared, so every file in one run uses the same AES key and IV. A
 * file that fails during the upload calls is renamed to .niewyslane and may get a .blad file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Forms;

namespace BeltaVo
{
    class Program
    {
        static Cryptography cryptography;
        static PrepareDocument document;
        static ElectronicSignature signature;
        static ConnectionToRestService clientRest;
        static string documentType;


        static void Main(string[] args)
        {

            // args[0] must be exactly "JPK" or "JPKAH", compared case-sensitively, and it is
            // passed on into the request document.
            if (!args.Any())
            {
                MessageBox.Show("Nie podano typu dokumentu w parametrze", "Błąd");
                return;
            }
            else
            {
                documentType = args[0];
                if (documentType != "JPK" && documentType != "JPKAH")
                {
                    MessageBox.Show("Nieprawidłowy typ dokumentu. Dopuszczalne typy to\"JPK\" lub \"JPKAH\"", "Błąd parametru");
                    return;
                }
            }

            cryptography = new Cryptography();
            document = new PrepareDocument();
            signature = new ElectronicSignature();
            //klient RestApi
            clientRest = new ConnectionToRestService();
            string path = BeltaVo.Properties.Settings.Default.JPKsFolder;

            try
            {
                // The extension check is case-sensitive, so "a.XML" falls back to processing the
                // whole folder. args[1] is joined to the folder, not used as a full path.
                if (args.Length > 1 && Path.GetExtension(args[1]) == ".xml")
                {
                    WyslijJPK(path + "\\" + args[1]);
                    return;
                }
                else
                {
                    var files = Directory.EnumerateFiles(path, "*.xml");
                    if (files.Any())
                    {
                        foreach (var item in files)
                        {
                            WyslijJPK(item);
                        }
                    }
                }
                return;
            }
            catch
            {
                // Any exception reaching here, such as a missing folder reported by
                // EnumerateFiles, shows this same message.
                MessageBox.Show("Nie można odwołać się do parametru args[1]. Parametr nie istnieje", "Bład");
            }
        }

        /// <summary>
        /// KodFormularza is matched by local name, ignoring namespaces. For example,
        /// &lt;KodFormularza kodSystemowy="A" wersjaSchemy="B"&gt;C&lt;/KodFormularza&gt; gives
        /// Code A, SchemaVersion B and Value C. First throws InvalidOperationException when the
        /// element or an attribute is missing.
        /// </summary>
        public static SystemCode PobierzKodFormularza(string fileName)
        {
            XDocument xml = XDocument.Load(fileName);

            var attributes = xml.Descendants().Where(p => p.Name.LocalName == "KodFormularza").Attributes();

            var code = attributes.Where(p => p.Name == "kodSystemowy").Select(p => p.Value).First();

            var version = attributes.Where(p => p.Name == "wersjaSchemy").Select(p => p.Value).First();

            var value = xml.Descendants().Where(p => p.Name.LocalName == "KodFormularza").Select(p => p.Value).First();

            return new SystemCode() { Value = value, Code = code, SchemaVersion = version };
        }

        /// <summary>
        /// Converts through an XmlReader because ElectronicSignature works on XmlDocument.
        /// </summary>
        private static XmlDocument DoXmlDocument(XDocument xDocument)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.CreateXmlDeclaration("1.0", "UTF-8", "");
            using (var reader = xDocument.CreateReader())
            {
                xDoc.Load(reader);
            }

            return xDoc;
        }


        /// <summary>
        /// Failures before the inner try (hashing, compression, encryption, form code, key
        /// wrapping, signing) only show a message and leave the file in place. Failures inside the
        /// inner try also rename the file to .niewyslane via finally.
        /// </summary>
        private static void WyslijJPK(string JPKFile)
        {
            bool sendSuccess = false;
            string path = null;
            try
            {
              
                 path = JPKFile;
                
                // kompresja i zaszyfrowanie pliku
                var skrot = cryptography.UtworzSkrotSHA256(JPKFile);
                var compressed = document.Skompresuj(JPKFile);

                List<byte[]> listBytes;
                // Results above 60 MiB (62,914,560 bytes) go to PodzielTabliceBytow with that part
                // size; smaller ones stay a single part.
                if (compressed.Length > 60 * 1024 * 1024)
                {
                    listBytes = document.PodzielTabliceBytow(compressed, 60 * 1024 * 1024);
                }

                else
                {
                    listBytes = new List<byte[]>();
                    listBytes.Add(compressed);

                }

                List<AES256> files = new List<AES256>();

                int counter = 0;
                foreach (var item in listBytes)
                {
                    AES256 file = new AES256();
                    file.fileAES256 = cryptography.SzyfrujAes(item);
                    file.MD5 = cryptography.HaszujMD5(file.fileAES256);
                    var fileName = System.IO.Path.GetFileName(JPKFile);
                    // The part number goes before the first dot and ".zip" is appended, so
                    // "a.b.xml" with counter 0 becomes "a-000.b.xml.zip". Counter 12 gives
                    // "-0012", because the zeros are fixed text.
                    file.fileName = fileName.Insert(fileName.IndexOf('.'), String.Format("-00{0}", counter)) + ".zip";
                    file.fileSize = file.fileAES256.Length.ToString();
                    files.Add(file);
                    counter++;
                }

                var systemCode = PobierzKodFormularza(JPKFile);
                // This is the original file's size, whereas each AES256 carries its encrypted
                // size.
                var fileSize = File.ReadAllBytes(JPKFile).Length.ToString();
                var aesKey = cryptography.SzyfrujKluczAes();

                if (aesKey == null)
                {
                    // Thrown outside the inner try, so the outer handler shows it and the file
                    // keeps its name.
                    throw new CryptographicException("Nie można zaszyforwać klucza AES");
                }

                XDocument xml = document.UtworzXmlZadania(aesKey, systemCode, Path.GetFileName(JPKFile), skrot, fileSize, files, cryptography.IV, documentType);

                /* podpis */
                XmlDocument docSigned = signature.PodpiszXml(DoXmlDocument(xml));

                try
                {
                    // rest api

                  InitUploadObject init = clientRest.InitUploadSigned(docSigned);
                  clientRest.PutBlob(init, files);
                  clientRest.FinishUpload(init, JPKFile);

                    if (!System.IO.Directory.Exists(Properties.Settings.Default.Archiwum))
                    {
                        System.IO.Directory.CreateDirectory(Properties.Settings.Default.Archiwum);
                    }
               
                    // Przeniesienie pliku do folderu archiwalnego
                    string date = System.DateTime.Now.ToString("ddMMyyHHmmss");

                    // The file keeps its base name and takes the timestamp as its extension, so
                    // "JPK.xml" becomes "JPK.ddMMyyHHmmss" in Archiwum. If that name already
                    // exists, Move throws and the generic handler runs.
                    string wholePath = Properties.Settings.Default.Archiwum + "\\" + Path.GetFileName(path);
                    // sendSuccess turns true only after the move, so a failing Status call
                    // afterwards leaves the file as archived.
                    File.Move(path, Path.ChangeExtension(wholePath, String.Format(".{0}", date)));
                    //nastąpi tutaj wy jątek jeżli w trakcie wysyłania rekordu nastąpi problem
                    sendSuccess = true;

                    // kazanie web serwisowi by odesłał status
                    clientRest.Status(init.ReferenceNumber, System.IO.Path.GetFileName(JPKFile));


                }
                catch(CryptographicException ex)
                {
                    Log log = new Log();
                    log.UtworzLog(System.IO.Path.GetFileName(JPKFile));
                    var blad = System.IO.Path.ChangeExtension(path, ".blad");
                    Status status = new Status();
                    status.ZapiszBladDoPliku(blad, ex.Message);

                    // WriteAllText replaces any content already at the .blad path with the message
                    // alone.
                    System.IO.File.WriteAllText(blad, ex.Message);
                }
                catch (ConnectionException cex)
                {
                    Log log = new Log();
                    log.UtworzLog(Path.GetFileName(JPKFile));
                    MessageBox.Show(cex.Message, "Błąd połączenia");
                    
                    // The return still passes through finally, so the file is renamed to
                    // .niewyslane.
                    return;
                }
                catch (CannotReadInitUploadObjectException init) when(init.Message.Contains("SSL"))
                {
                    // Filters are tried in order: first a message containing "SSL", then Status 0,
                    // which only the message-only constructor leaves, then any other HTTP error.
                    MessageBox.Show("Problem z certyfikatem SSL. Upewnij się że certyfikatzostał poprawnie zainstalowany", "Błąd połączenia");
                   
                    return;
                }
                catch (CannotReadInitUploadObjectException init) when (init.Status == 0)
                {
                    MessageBox.Show("Problem z połączeniem internetowym. Sprawdź ustaiwenia połączenia i spróbuj ponownie", "Błąd połączenia");
               
                    return;
                }
                catch (CannotReadInitUploadObjectException ex)
                {
                    Log log = new Log();
                    log.UtworzLog(Path.GetFileName(JPKFile));
                    // ChangeExtension turns "x.xml" into "x.blad".
                    var blad = System.IO.Path.ChangeExtension(path, ".blad");
                    Status status = new Status();
                    status.ZapiszBladDoPliku(blad, ex);
                }
                catch (Exception ex)
                {
                    Log log = new Log();
                    log.UtworzLog(Path.GetFileName(JPKFile));
                    var blad = System.IO.Path.ChangeExtension(path, ".blad");
                    Status status = new Status();
                    status.ZapiszBladDoPliku(blad, ex.Message);
                }
                finally
                {
                    if (!sendSuccess)
                    {
                        // This also runs after the handlers that return; "x.xml" becomes
                        // "x.niewyslane".
                        File.Move(path, System.IO.Path.ChangeExtension(path, ".niewyslane"));
                    }
                }
            }

            catch (DirectoryNotFoundException)
            {
                MessageBox.Show(String.Format("{0} nie został znaleziony", BeltaVo.Properties.Settings.Default.JPKsFolder), "Błąd programu");
            }
            catch (FileNotFoundException ex)
            {
                MessageBox.Show(ex.Message, "Błąd programu");
            }
            catch(CryptographicException ex) when (ex.Message.Contains("Zestaw kluczy"))
            {
                // This handler is chosen by message text, so it depends on the wording of the
                // CryptographicException.
                MessageBox.Show("Błąd podczas wykonywania podpisu. Sprawdź czy podpis został umieszczony w porcie USB lub czy wybrano prawidłowy podpis", "Błąd pospisu");

            }
            catch (CryptographicException ex) 
            {
                MessageBox.Show(ex.ToString(), "Błąd");

            }
            catch (ArgumentException)
            {
                // Reached by the ArgumentException that Sign throws and by a cancelled certificate
                // dialog.
                MessageBox.Show("Nie wybrano ceryfikatu lub certyfikat  jest nieprawidłowy", "Błąd kofiguracji podpisu");

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Błąd programu");
            }

        }
    }
}
