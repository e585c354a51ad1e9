using LicenseCheckerClientNET;
using LicenseCheckerCommon;

namespace CADPak
{
    public static class Util
    {
        // Controlla sul License Checker se il modulo e' abilitato: login di CADPak, poi il modulo richiesto
        public static bool Abilita(string a_Modulo)
        {
            Utils l_Utils = new Utils(new Common());
            return l_Utils.DoLogin("CADPak", "2027", a_Modulo) && l_Utils.IsModuleEnabled(a_Modulo);
        }
    }
}
