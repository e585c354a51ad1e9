/*
 * Starts the Windows Forms application: it picks a database connection string and runs the
 * configuration dialog as the main form until it closes.
 */
namespace WaterBalance
{
    internal static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            ApplicationConfiguration.Initialize();

            // Without a WaterBalance entry in the config file, the built-in string is used.
            string connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["WaterBalance"]?.ConnectionString ?? "Persist Security Info=True;Data Source=sqlserver.example;Initial Catalog=Net_ReteAcqua_PDA_DDA;Integrated Security=SSPI;TrustServerCertificate=True;";

            int tipoConnessione = 1;

            Application.Run(new WaterBalanceConfigDlg(connectionString, tipoConnessione));
        }
    }
}
