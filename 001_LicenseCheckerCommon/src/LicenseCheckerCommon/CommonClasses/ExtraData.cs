namespace LicenseCheckerCommon
{
    /// <summary>
    /// Dato aggiuntivo della licenza (configurazione o modulo abilitato)
    /// </summary>
    public class ExtraData
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string ModuleName { get; set; }
    }
}
