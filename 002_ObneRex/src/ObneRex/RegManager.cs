using System;
using System.Security.Principal;
using Microsoft.Win32;

namespace ObneRex
{
    /// <summary>
    /// Lettura e scrittura delle chiavi di registro dei prodotti (SOFTWARE\IxraRix\&lt;sw&gt;\&lt;subKey&gt;)
    /// </summary>
    public class RegManager
    {
        public enum RegEntries
        {
            localMachine,
            currentUser
        }

        private const string m_Prefix = @"SOFTWARE\IxraRix\";

        /// <summary>
        /// Vero se l'utente corrente e' amministratore
        /// </summary>
        public bool IsUserAdmin()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        private static RegistryKey OpenKey(RegEntries entry, string sw, string subKey, bool b64bit, bool bWrite)
        {
            RegistryKey root = RegistryKey.OpenBaseKey(entry == RegEntries.localMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser,
                                                       b64bit ? RegistryView.Registry64 : RegistryView.Default);
            string path = m_Prefix + sw + (string.IsNullOrEmpty(subKey) ? "" : @"\" + subKey);
            return bWrite ? root.CreateSubKey(path) : root.OpenSubKey(path);
        }

        /// <summary>
        /// Legge un valore; falso se la chiave o il valore non esistono
        /// </summary>
        public bool get(RegEntries entry, string sw, string subKey, string valueName, ref string value, bool b64bit)
        {
            try
            {
                using (RegistryKey key = OpenKey(entry, sw, subKey, b64bit, false))
                {
                    object o = key?.GetValue(valueName);
                    if (o == null)
                        return false;
                    value = o.ToString();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Scrive un valore del tipo indicato (DWord: il testo e' convertito in intero); falso in caso di errore
        /// </summary>
        public bool set(RegEntries entry, string sw, string subKey, string valueName, string value, RegistryValueKind kind)
        {
            try
            {
                using (RegistryKey key = OpenKey(entry, sw, subKey, true, true))
                {
                    key.SetValue(valueName, kind == RegistryValueKind.DWord ? (object)Convert.ToInt32(value) : value, kind);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
