namespace TelneVia
{
    /// <summary>
    /// Esecuzione di comandi SQL sul database dell'applicazione (nella transazione attiva, se c'e').
    /// </summary>
    public class MDBCommand
    {
        private readonly MDBApplication m_Application;

        public MDBCommand(MDBApplication a_Application)
        {
            m_Application = a_Application;
        }

        /// <summary>Esegue la query e restituisce il primo valore della prima riga</summary>
        public object ExecuteScalar(string a_sSql)
        {
            return m_Application.DbProvider.ExecuteScalar(a_sSql);
        }

        /// <summary>Esegue un comando che non restituisce righe</summary>
        public void ExecuteNonQuery(string a_sSql)
        {
            m_Application.DbProvider.ExecuteCommand(a_sSql);
        }
    }
}
