/*
 * Applies an XSLT stylesheet to an XML file and reports the outcome through the return value and
 * through small files written beside the input. Przeksztalc reads positional arguments and reads
 * both files. It hands their text to TransformXMLToHTML, then writes the result and a marker file.
 * A null return means either success or an XML error that was recorded in a file; any other string
 * is an error message.
 */
using System;
using System.Xml.Xsl;
using System.Xml;
using System.IO;
using System.Diagnostics;

namespace Drarano
{
    public class Xslt
    {
        public static string Przeksztalc(string[] args)
        {


            string tryb, inputXml, xsltFile, outputFile, outputInfoFile;


            if (args.Length >= 3)
            {
                tryb = args[0];
                inputXml = args[1];
                xsltFile = args[2];


                // The fourth argument is optional; for example, input "a/data.xml" with no fourth
                // argument gives output "a/data.html".
                if (args.Length > 3)
                {
                    outputFile = args[3];
                }
                else
                {
                    outputFile = Path.ChangeExtension(inputXml, ".html");
                }

                try
                {
                    outputInfoFile = Path.ChangeExtension(inputXml, ".OKxslt");


                    string htmlOutput = TransformXMLToHTML(File.ReadAllText(inputXml), File.ReadAllText(xsltFile));

                    // Tworzymy plik wynikowy

                    
                    if (File.Exists(outputInfoFile))
                    {

                        // An existing marker is emptied so the lines appended below describe only
                        // this run; if there is none, AppendAllText creates it.
                        File.WriteAllText(outputInfoFile, "");
                    }


                    File.WriteAllText(outputFile, htmlOutput);

                    // The marker is written only after the output file has been written, so its
                    // presence signals a completed transform.
                    File.AppendAllText(outputInfoFile, "Przeksztalcono plik \n");


                    // Mode "t0" also opens the output file with its associated program.
                    if (tryb == "t0")
                    {
                        File.AppendAllText(outputInfoFile, "Tryb z wywołaniem\n");
                        Process.Start(outputFile);
                    }





                    return null;

                }
                catch (XmlException ex)
                {
                    // The parse message goes to a ".bladXSLT" file beside the input while the
                    // method still returns null, so callers must check for that file.
                    File.WriteAllText(Path.ChangeExtension(inputXml, ".bladXSLT"), ex.Message);
                    return null;
                }
                catch (Exception ex)
                {
                    return ex.ToString();
                }
            }
            else
            {
                return "Brak odpowiedniej liczby argumentów";

            }




        }

        private static string TransformXMLToHTML(string inputXml, string xsltString)
        {

            XsltSettings settings = new XsltSettings(false, false); //enableDocumentFunction=false, enableScript=false
            XmlUrlResolver resolver = new XmlUrlResolver();

            XslCompiledTransform transform = new XslCompiledTransform();

            using (XmlReader reader = XmlReader.Create(new StringReader(xsltString)))
            {
                transform.Load(reader, settings, resolver);
            }



            // The transform result is built in memory and returned as one string; Przeksztalc
            // writes it to disk.
            StringWriter results = new StringWriter();

            using (XmlReader reader = XmlReader.Create(new StringReader(inputXml)))
            {
                transform.Transform(reader, null, results);
            }

            return results.ToString();
        }

    }
}
