namespace LicenseCheckerCommon.CommonClasses
{
    /// <summary>
    /// Classe che definisce il corpo della risposta
    /// </summary>
    public class Common_ResponseLC
    {
        public int Code { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// The lowercase name is kept, so it serialises as "id", unlike Code and Message.
        /// </summary>
        public int id { get; set; }
    }
}
