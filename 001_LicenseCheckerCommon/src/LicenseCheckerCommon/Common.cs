using System;
using System.Collections.Generic;
using LicenseCheckerCommon.CommonClasses;

namespace LicenseCheckerCommon
{
    /// <summary>
    /// Dati dell'utente e chiamate al web service del License Checker
    /// </summary>
    public class Common
    {
        public string UserName { get; set; } = Environment.UserName;
        public string Password { get; set; } = string.Empty;
        public string AppName { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Indirizzo del web service: la variabile d'ambiente LICENSECHECKER_URL lo sostituisce
        /// </summary>
        public string WebServiceUrl { get; set; } = Environment.GetEnvironmentVariable("LICENSECHECKER_URL") ?? Config.DefaultWebServiceUrl;

        /// <summary>
        /// Chiama un metodo del web service; una risposta con Code diverso da 0 genera una eccezione
        /// </summary>
        public T Call<T>(string method, object request) where T : Common_ResponseLC
        {
            RestClient client = new RestClient(WebServiceUrl + method, HttpVerb.POST)
            {
                Username = Config.WebServiceUsername,
                Password = Config.WebServicePassword
            };
            client.MakeRequest(request);
            T res = client.getDeserializedData<T>();
            if (res == null || res.Code != 0)
                throw new ApplicationException(res?.Message ?? "Risposta vuota dal License Checker");
            return res;
        }

        public List<ExtraData> GetExtraDataList(int licenseId)
        {
            return Call<Response_GetExtraData>("GetExtraData", new Request_GetExtraData { appname = AppName, version = Version, user = UserName, pwd = Password, licenseID = licenseId }).extraData ?? new List<ExtraData>();
        }
    }
}
