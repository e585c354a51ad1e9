/*
 * Holds two fixed strings, a compiled help file name and a digit string, exposed through read-only
 * static properties.
 */
namespace WaterBalance
{
    internal static class WaterBalanceUtils
    {
        private static readonly string _file = "IxraRix_HelpInLinea.chm";
        internal static string WaterBalance_FileName { get { return _file; } }

        private static readonly string _interfaccia = "2030501092";
        internal static string WaterBalance_Interfaccia { get { return _interfaccia; } }
    }
}
