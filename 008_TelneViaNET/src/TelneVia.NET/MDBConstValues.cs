using System.Configuration;

namespace TelneVia
{
    /// <summary>
    /// Contiene dei valori costanti che verranno utilizzati in vari punti dell'applicazione.
    /// </summary>
    public static class MDBConstValues
    {
        public static string getIconeSrvUrl(){
            // AppSettings returns null when the key is absent. A key present with an empty value
            // returns "" and overrides the default.
            var v = ConfigurationManager.AppSettings["iconeSrvUrl"];
            if (v != null){
                return v;
            }
            return iconeSrvUrl;
        }

        public const string iconeSrvUrl = "https://icone.example/25.11";

        public const string salt = "<SALT_PLACEHOLDER>";

        public const string urlGoogleMap = "https://maps.googleapis.com/maps/api/js?key=";
    }
}
