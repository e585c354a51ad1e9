namespace WaterBalance
{
    /// <summary>
    /// Quello che l'SDK Windows Forms di .NET 6+ genera da sé; su net48 è scritto qui (SetHighDpiMode non esiste).
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
