namespace Wellalor {
    using System;
    using System.Xml.Linq;
    using System.Xml;
    using System.Xml.Schema;
    using System.IO;
    public class Xsd {
        static bool validation = true;

        static string fileName;

        /// <summary>
        /// Waliduj plik XML
        /// </summary>
        /// <param name="args">
        /// Przyjmuje argumenty (ścieżkę pliku, plik XSD)
        /// </param>
        /// <returns>
        /// Komunikat powrotny
        /// </returns>
        public static string Waliduj(string[] args)
        {
            //ścieżka i nazwa pliku walidowanego
            fileName = args[0];
            validation = true;

            try
            {
                string plikOK = Path.ChangeExtension(fileName, ".OKxsd");
                // Loading first makes a malformed file throw XmlException before any schema work,
                // so its message lands in the .bladXSD file instead of the returned text.
                XDocument.Load(fileName, LoadOptions.None);
                string plikBledu = Path.ChangeExtension(fileName, ".bladXSD");
                // Existing result files are emptied rather than deleted because both are written
                // by appending; without this, messages from earlier runs would remain.
                if (File.Exists(plikBledu))
                {
                    File.WriteAllText(plikBledu, "");
                }
                if (File.Exists(plikOK))
                {
                    File.WriteAllText(plikOK, "");
                }
                XmlSchemaSet sc = new XmlSchemaSet();

                // Jeżeli podano pliki XSD (args.Length więcej niż 1 element, poza args[0])
                if (args.Length > 1)
                {
                    for (int i = 1; i < args.Length; i++)
                    {
                        var schemaDoc = XDocument.Load(args[i]);


                        // Schemas are added with a null target namespace, so each one's own
                        // targetNamespace is used.
                        sc.Add(null, XmlReader.Create(new StringReader(schemaDoc.ToString())));

                    }


                }

                // Deklaruje, że zwalidujemy XSD

                XmlReaderSettings settings = new XmlReaderSettings();

                // Walidacja według schematu XSD

                settings.ValidationType = ValidationType.Schema;

                // Dodaj schematy, które zostaną użyte do walidacji

                settings.Schemas = sc;

                // Handler wywoływany w przypadku błędu walidacji

                settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);

                // Validation errors go to ValidationCallBack instead of throwing, so reading
                // continues and every error is collected.
                using (XmlReader reader = XmlReader.Create(fileName, settings))
                {
                    // Walidacja

                    while (reader.Read()) { }
                }

                // validation is reset to true at the start of each call, so only this file's
                // errors decide the success marker.
                if (validation == true) { File.AppendAllText(plikOK, "Plik został zwalidowany poprawnie"); }

                return null;
            }

            catch (XmlException ex)
            {
                File.WriteAllText(Path.ChangeExtension(fileName, ".bladXSD"), ex.Message);
                return null;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }




        }

        private static void ValidationCallBack(object sender, ValidationEventArgs e)

        {
            validation = false;

            // fileName is static, so the error file belongs to the last path passed to Waliduj.
            File.AppendAllText(Path.ChangeExtension(fileName, ".bladXSD"), e.Message + "\n");

            Console.WriteLine("Błąd walidacji (XSD): {0}", e.Message);
        }
    }
}
