/*
 * A provider entry with id, name, icon, provider_id, an enable value held as a string, and an
 * is_admin flag.
 */
namespace TelneVia.DbProviderModels.Security.OpenID
{
    public class OAuthLoginProvider
    {
        public int id { get; set; }
        public string name { get; set; }
        public string icon { get; set; }
        public string provider_id { get; set; }
        public string enable { get; set; }
        public bool is_admin { get; set; }
    }
}
