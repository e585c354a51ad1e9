using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Net;
using System.Reflection;

namespace ObneRex
{
    public class XmlManager
    {
        public string ErrorMessage;
        //Variabile d'appoggio per la validazione
        private bool bValidateOk;

        //Constructor
        public XmlManager()
        {
            ErrorMessage = "";
            bValidateOk = true;
        }

        /// <summary>
        /// Verifica se l'xmlfilename passato è secondo la definizione specificata
        /// da xsdFilename
        /// </summary>
        /// <param name="xmlFilename"></param>
        /// <param name="xsdFilename"></param>
        /// <returns></returns>
        public bool ValidateXml(string xmlFilename, bool bOnline, string xsdFilename = null)
        {
            // These are reset on every call because the instance may be reused and ErrorMessage
            // only accumulates.
            ErrorMessage = "";
            bValidateOk = true;
            XmlReaderSettings settings = new XmlReaderSettings();

            if (bOnline)
            {
                //Usa lo schema espresso nel documento xml ed
                //aziona la callback in caso di inconsistenza
                settings.ValidationType = ValidationType.Schema;
                // Schemas are located through the document's own schemaLocation hints, so no xsd
                // argument is needed.
                settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessSchemaLocation;
                settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
                settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
            }
            else
            {
                string s = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                // The xsd is resolved against the entry assembly's folder, not the current
                // directory. A null or empty name gives null, which File.Exists treats as missing.
                string fl = string.IsNullOrEmpty(xsdFilename) ? null : Path.Combine(s, xsdFilename);
                if ((xsdFilename == null) || (xsdFilename == "") || (File.Exists(fl) == false))
                {
                    ErrorMessage += "File xsd non specificato!\n";
                    return false;
                }

                //Passa lo schema esplicitamente sulla creazione
                //del reader e aziona la callback in caso di inconsistenza
                XmlSchemaSet sc = new XmlSchemaSet();
                sc.Add(null, fl);
                XmlSchema s2 = null;
                foreach (object o in sc.Schemas())
                {
                    s2 = (XmlSchema)o;
                }
                settings.Schemas.Add(s2);
                settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
                settings.ValidationType = ValidationType.Schema;
            }

            //Read XSD/XML File
            XmlReader r = XmlReader.Create(xmlFilename, settings);

            // Validation happens while reading, so the whole document must be consumed. Malformed
            // XML throws XmlException instead of reaching the callback.
            while (r.Read())
            {
            }
            r.Close();

            return bValidateOk;
        }

        private void ValidationCallBack(object sender, ValidationEventArgs args)
        {
            if (args.Severity == XmlSeverityType.Warning)
            {
                ErrorMessage += " Warning: Matching schema not found.  No validation occurred." + args.Message + "\n";
            }
            else
            {
                ErrorMessage += " Validation error: " + args.Message + "\n";
            }
            // Warnings count as failures too, so any reported event makes ValidateXml return
            // false.
            bValidateOk = false;
        }

        /// <summary>
        /// Verifica la connessione verso un file presente su di una pagina web
        /// </summary>
        /// <param name="Url"></param>
        /// <returns></returns>
        public bool CheckForInternetConnection(string Url)
        {
            try
            {
                // Success means the URL could be opened. Any exception, including a malformed URL,
                // gives false, and the stream is closed unread.
                using (var client = new WebClient())
                using (client.OpenRead(Url))
                    return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
