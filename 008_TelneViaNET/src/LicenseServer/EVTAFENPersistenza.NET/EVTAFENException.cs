using System;

namespace TelneVia
{
    /// <summary>
    /// Gestisce le eccezioni per il framework di persistenza
    /// </summary>
    public class EVTAFENException : Exception
    {
        /// <summary>
        /// Eccezione originale
        /// </summary>
        public Exception EVTAFENInnerException;
        /// <summary>
        /// Istanzia un nuovo oggetto per la gestione delle eccezioni
        /// </summary>
        /// <param name="a_sMessage">Messaggio di errore</param>
        public EVTAFENException(string a_sMessage) : base(a_sMessage) { }
        public EVTAFENException(object a_Object, string a_sMessage) : this(FormMessage(a_Object, a_sMessage)) { }

        /// <summary>
        /// Istanzia un nuovo oggetto per la gestione delle eccezioni
        /// </summary>
        /// <param name="a_sMessage">Messaggio di errore</param>
        /// <param name="e">Eccezione originale</param>
        public EVTAFENException(string a_sMessage, Exception e) : base(FormMessage(null, a_sMessage, e))
        {
            // A wrapped EVTAFENException passes on its own original cause, so the first
            // non-EVTAFEN cause survives any depth of rewrapping. A wrapper that has no cause of
            // its own is kept itself.
            if (e is EVTAFENException)
            {
                if (((EVTAFENException)e).EVTAFENInnerException == null)
                {
                    this.EVTAFENInnerException = e;
                }
                else
                {
                    this.EVTAFENInnerException = ((EVTAFENException)e).EVTAFENInnerException;
                }
            }
            else
            {
                this.EVTAFENInnerException = e;
            }
        }
        public EVTAFENException(object a_Object, string a_sMessage, Exception e) : base(FormMessage(a_Object, a_sMessage, e))
        {
            if (e is EVTAFENException)
            {
                if (((EVTAFENException)e).EVTAFENInnerException == null)
                {
                    this.EVTAFENInnerException = e;
                }
                else
                {
                    this.EVTAFENInnerException = ((EVTAFENException)e).EVTAFENInnerException;
                }
            }
            else
            {
                this.EVTAFENInnerException = e;
            }
        }
        /// <summary>
        /// Costruisce il messaggio di errore
        /// </summary>
        /// <param name="a_Object">Oggetto il cui tipo prefissa il messaggio</param>
        /// <param name="a_sMessage">Messaggio di errore</param>
        private static string FormMessage(object a_Object, string a_sMessage)
        {
            if (a_Object == null) return a_sMessage;
            // Example: an object of type Foo with message "x" gives "[Foo]: x.".
            return "[" + a_Object.GetType().Name + "]: " + a_sMessage + ".";
        }
        /// <summary>
        /// The exception must not be null, because its InnerException is read before any null
        /// check.
        /// </summary>
        private static string FormMessage(object a_Object, string a_sMessage, Exception ex)
        {
            string sMessages = "";

            if (a_Object != null)
                sMessages = string.Format("[{0}]: {1}", a_Object.GetType().Name, a_sMessage);
            else
                sMessages = a_sMessage;

            // Only the innermost exception is reported; intermediate wrappers add nothing to the
            // text.
            do
            {
                if (ex.InnerException == null)
                {
                    // Example: "Load failed" wrapping a cause with Source "System.Data" and
                    // Message "Timeout" gives "Load failed\r\n[System.Data]: Timeout.".
                    sMessages = sMessages + string.Format("\r\n[{0}]: {1}.", ex.Source, ex.Message);
                    break;
                }
                else
                {
                    ex = ex.InnerException;
                }
            } while (ex != null);
            return sMessages;
        }

    }
}
