/*
 * Validates an XML file against an XSD schema and reports through files named after the input: a
 * ".bladXSD" file with error messages or a ".OKxsd" file on success. The method returns null
 * whenever a report file was written, and exception text otherwise.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Wellalor
{
    public class Xsd
    {
        public static String Waliduj(String[] args)
        {
            bool error;
            string bledy = "";
            // Read outside the try, so fewer than two arguments throws to the caller.
            string file = args[0];
            string schemaFile = args[1];
            try
            {
                XDocument xml = XDocument.Load(file, LoadOptions.None);
                XDocument xsd = XDocument.Load(schemaFile);
                XmlSchemaSet schemas = new XmlSchemaSet();
                schemas.Add(null, XmlReader.Create(new StringReader(xsd.ToString())));
                error = false;
                xml.Validate(schemas, (o, e) =>
                {
                    // Runs once per validation error and rewrites the file with every message so far.
                    bledy += e.Message + "\n";
                    File.WriteAllText(Path.ChangeExtension(file, ".bladXSD"), bledy);
                    error = true;
                });
                // The flag is set only by the callback, so no callbacks means the document is
                // valid.
                if (error == false)
                {
                    File.WriteAllText(Path.ChangeExtension(file, ".OKxsd"), "Plik został zwalidowany poprawnie");                   
                }
                return null;
            }
            catch (XmlException e)
            {
                // A parse failure in either document is reported like a validation error.
                File.WriteAllText(Path.ChangeExtension(file, ".bladXSD"),e.Message);
                return null;
            }
            catch (Exception ex)
            {
                // Other failures, such as a missing file, write nothing and return the exception
                // text.
                return ex.ToString();
            }            
        }
    }
}
