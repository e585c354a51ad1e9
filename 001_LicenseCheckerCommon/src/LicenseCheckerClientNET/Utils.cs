using System;
using System.Collections.Generic;
using System.Linq;
using LicenseCheckerCommon;
using LicenseCheckerCommon.CommonClasses;

namespace LicenseCheckerClientNET
{
    /// <summary>
    /// Client del License Checker: login dell'applicazione, moduli abilitati e dati aggiuntivi
    /// </summary>
    public class Utils
    {
        private List<ExtraData> m_ExtraData;

        public Common Common { get; }
        public string LastError { get; private set; }

        public Utils(Common a_Common)
        {
            Common = a_Common;
        }

        /// <summary>
        /// Login sul License Checker; se il server rifiuta o non risponde il login resta non valido
        /// </summary>
        public bool DoLogin(string a_AppName, string a_Version, string a_Description)
        {
            Common.AppName = a_AppName;
            Common.Version = a_Version;
            try
            {
                m_ExtraData = Common.Call<Response_GetExtraData>("Login", new Request_GetExtraData { appname = a_AppName, version = a_Version, release = a_Description, user = Common.UserName, pwd = Common.Password }).extraData ?? new List<ExtraData>();
                LastError = null;
            }
            catch (Exception ex)
            {
                m_ExtraData = null;
                LastError = ex.Message;
            }
            return IsLoginOk();
        }

        public bool IsLoginOk()
        {
            return m_ExtraData != null;
        }

        public bool IsModuleEnabled(string a_Module)
        {
            return IsLoginOk() && m_ExtraData.Any(x => string.Equals(x.ModuleName, a_Module, StringComparison.InvariantCultureIgnoreCase));
        }

        public string GetExtraData(string a_Name)
        {
            return m_ExtraData?.FirstOrDefault(x => string.Equals(x.Name, a_Name, StringComparison.InvariantCultureIgnoreCase))?.Value ?? string.Empty;
        }
    }
}
