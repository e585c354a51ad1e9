/*
 * Looks up localized message text by numeric id in an XML file, picking the child element named
 * after the current thread's UI culture two-letter language. The file is loaded lazily on the
 * first GetMsg call and kept for the object's lifetime. Setting LanguageId switches the thread UI
 * culture and, once messages are loaded, raises ActiveChanged so listeners can refresh their text.
 */
using System;
using System.IO;
using System.Globalization;
using System.Threading;
using System.Reflection;
using System.Xml;

namespace ObneRex
{
    public class XmlLocalizer
    {
        /// <summary>
        /// Template returned when a message can't be found; {0} receives the id.
        /// </summary>
        private const string sMessageNotFound = "Message({0}) not found !";
        private string m_Language;
        public event EventHandler ActiveChanged;
        private string sMsgFileName;
        private XmlDocument m_Parser;

        public XmlLocalizer(string msgFile)
        {
            // The default code is "I", but the thread culture isn't changed here, so lookups use
            // the thread's existing UI culture until LanguageId is set to a different code.
            m_Language = "I";
            sMsgFileName = msgFile;
        }

        public void RaiseActiveChanged()
        {
            if (ActiveChanged != null)
            {
                ActiveChanged(null, EventArgs.Empty);
            }
        }

        public virtual string Language
        {

            get
            {
                return m_Language;

            }
        }

        public virtual string LanguageId
        {
            get { return m_Language; }

            set
            {
                if (m_Language != value)
                {
                    m_Language = value;
                    // Codes other than these five store the new value but leave the UI culture
                    // unchanged.
                    switch (value)
                    {
                        case "I":
                            Thread.CurrentThread.CurrentUICulture = new CultureInfo("it");
                            break;
                        case "E":
                            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                            break;
                        case "D":
                            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
                            break;
                        case "P":
                            Thread.CurrentThread.CurrentUICulture = new CultureInfo("pt");
                            break;
                        case "S":
                            Thread.CurrentThread.CurrentUICulture = new CultureInfo("es");
                            break;
                    }
                    // ActiveChanged fires only after a document has been created by LoadMessages.
                    if (m_Parser != null)
                    {
                        RaiseActiveChanged();
                    }
                }
            }
        }

        /// <summary>
        /// leggi localization database.
        /// </summary>
        /// <returns>true se ok.</returns>
        public bool LoadMessages(string a_MessagesFile, out string a_ErrMsg)
        {
            a_ErrMsg = "";
            try
            {
                // Once a document exists, later calls return true without reloading, even if a
                // different path is passed.
                if (m_Parser == null)
                {
                    m_Parser = new XmlDocument();
                    m_Parser.Load(a_MessagesFile);
                }
            }
            catch (Exception err)
            {
                a_ErrMsg = err.Message;
                return false;
            }
            return true;
        }

        public string GetMsg(int id)
        {
            string s;
            XmlNodeList nl;

            s = string.Format(sMessageNotFound, id);
            // An id of -1 returns the not-found text without touching the file.
            if (id == -1) return s;
            if (m_Parser == null)
            {
                string sErrMsg;
                //Get the folder name where the exe is located, maybe where is the file .msg.
                string pathExe = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                // The file name given to the constructor is resolved against the folder of the
                // executing assembly.
                string sFile = Path.Combine(pathExe, sMsgFileName);
                LoadMessages(sFile, out sErrMsg);
            }
            // For example, id 5 with UI culture "de" selects //messages/message[@id=5]/de, and the
            // first match's text is used.
            nl = m_Parser.SelectNodes("//messages/message[@id=" + id
            + "]/" + Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
            if (nl.Count == 0)
            {
                s = string.Format(sMessageNotFound, id);
            }
            else
            {
                s = nl.Item(0).InnerText;
            }
            // Literal backslash-n sequences stored in the XML become real line breaks.
            s = s.Replace("\\n", "\n"); // trasforma lineFeed
            return s;
        }
    }
}
