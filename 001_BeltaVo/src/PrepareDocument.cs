/*
 * Zips one file into an in-memory byte array and cuts a byte array into parts of a fixed maximum
 * size. It also builds the InitUpload request XML. That XML describes the document's form code,
 * name, length and SHA-256 hash, along with the encryption key and IV. It then adds one
 * FileSignature element per AES256 entry, and the count of those entries is also written as
 * filesNumber. The methods share no state; callers pass each value in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;


namespace BeltaVo
{
    class PrepareDocument
    {
        /// <summary>
        /// Reads the file at path and returns the bytes of a new zip archive. The archive holds
        /// that file as a single entry, named by the file name without its folder.
        /// </summary>
        public byte[] Skompresuj(string path)
        {
            MemoryStream result;
            using (FileStream fileToCompress = File.Open(path, FileMode.Open, FileAccess.Read)) 
            {
                using (MemoryStream compressedFileStream = new MemoryStream()) 
                {
                    // leaveOpen is true, so disposing the archive writes the zip's closing records
                    // without closing the memory stream. The zip bytes are only complete once this
                    // block ends.
                    using (ZipArchive archive = new ZipArchive(compressedFileStream, ZipArchiveMode.Create, true))
                    {
                        ZipArchiveEntry zipArchiveEntry = archive.CreateEntry(Path.GetFileName(path));
                        using (Stream zipStream = zipArchiveEntry.Open()) fileToCompress.CopyTo(zipStream);
                        result = compressedFileStream;
                    }
                }
            }
            // ToArray runs after the archive and the stream are disposed. A MemoryStream still
            // returns its contents when closed, and by this point the archive has been finished.
            return result.ToArray();
        }
        

        /// <summary>
        /// Returns the InitUpload request with all elements in one namespace. Values are inserted
        /// as text exactly as given. Attributes name the algorithm and encoding expected of them,
        /// such as Base64 for the key, hash and IV.
        /// </summary>
        public XDocument UtworzXmlZadania(string encryptionKey, SystemCode systemCode, string fileName, string  hashXml,
            string fileXmlLenght, List<AES256> listAES256, string IV_Value, string documentType)
        {
            XNamespace aw = "http://e-dokumenty.mf.gov.pl";
            return new XDocument(
            new XDeclaration("1.0", "UTF-8", ""),
            new XElement(aw + "InitUpload",
                new XElement(aw + "DocumentType", documentType),
                new XElement(aw + "Version", "01.02.01.20160617"),
                new XElement(aw + "EncryptionKey",encryptionKey,
                    new XAttribute("algorithm", "RSA"), new XAttribute("mode", "ECB"),
                    new XAttribute("padding", "PKCS#1"), new XAttribute("encoding", "Base64")
                ),
                new XElement(aw + "DocumentList",
                    new XElement(aw + "Document",
                        new XElement(aw+ "FormCode",systemCode.Value,
                            new XAttribute("systemCode", systemCode.Code), new XAttribute("schemaVersion", systemCode.SchemaVersion)
                        ),
                        new XElement(aw + "FileName", fileName),
                        new XElement(aw + "ContentLength", fileXmlLenght),
                        new XElement(aw + "HashValue", hashXml,
                            new XAttribute("algorithm", "SHA-256"), new XAttribute("encoding", "Base64")
                        ),
                        new XElement(aw + "FileSignatureList",
                        new XAttribute("filesNumber",listAES256.Count),
                        new XElement(aw+"Packaging",
                            new XElement(aw + "SplitZip", new XAttribute("type", "split"), new XAttribute("mode", "zip"))
                        ),
                        new XElement(aw + "Encryption",
                            new XElement(aw + "AES",new XAttribute("size", "256"), new XAttribute("block","16"), new XAttribute("mode", "CBC"),new XAttribute("padding", "PKCS#7"),
                            new XElement(aw + "IV", IV_Value, new XAttribute("bytes", "16"), new XAttribute("encoding", "Base64")))
                        ),
                        FileSignature(listAES256))
                    )
                )
                )
            );
        }

        /// <summary>
        /// Splits table into consecutive parts of at most maxFileLenght bytes, with the last part
        /// taking the remainder. For example, 10 bytes with a maximum of 4 give parts of 4, 4 and
        /// 2. An empty table gives an empty list. maxFileLenght must be positive for i to advance.
        /// </summary>
        public List<byte[]> PodzielTabliceBytow(byte[] table, int maxFileLenght)
        {
            List<byte[]> returnList = new List<byte[]>(); 
            for (int i = 0; i < table.Length; i += maxFileLenght)
            {
                int partLength = Math.Min(maxFileLenght, table.Length - i);
                byte[] tempTable = new byte[partLength];
                Buffer.BlockCopy(table, i, tempTable, 0, partLength);
                returnList.Add(tempTable);
            }

            return returnList;
        }

        /// <summary>
        /// Builds one FileSignature element per entry, numbered from 1 in list order. Each element
        /// holds the entry's file name, size and MD5 hash.
        /// </summary>
        private List<IEnumerable<XElement>> FileSignature(List<AES256> listAES256)
        {
            List<IEnumerable<XElement>> list = new List<IEnumerable<XElement>>();
            int i = 1;
            foreach (var item in listAES256)
            {
                XNamespace aw = "http://e-dokumenty.mf.gov.pl";
                XDocument xml = new XDocument(new XElement(aw + "FileSignature",
                            new XElement(aw + "OrdinalNumber", i.ToString()),
                            new XElement(aw + "FileName", item.fileName),
                            new XElement(aw + "ContentLength", item.fileSize),
                            new XElement(aw + "HashValue", item.MD5, new XAttribute("algorithm", "MD5"), new XAttribute("encoding", "Base64"))
                ));        
                // Elements() of the temporary document yields only its root FileSignature element,
                // and that element is what ends up inside FileSignatureList.
                list.Add(xml.Elements());
                i++;
            }
            return list;
        }

    }
}
