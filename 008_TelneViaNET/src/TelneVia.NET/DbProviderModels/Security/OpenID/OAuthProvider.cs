/*
 * A provider summary with id, name, icon, type, client and user counts, and the group for new
 * users. enabled here is an int, where the other provider types use a bool.
 */
namespace TelneVia.DbProviderModels.Security.OpenID
{
    public class OAuthProvider
    {
        public int id { get; set; }
        public string name { get; set; }
        public string icon { get; set; }
        public int provider_type { get; set; }
        public int count_client { get; set; }
        public int count_users { get; set; }
        public int group_id_new_users { get; set; }
        public int enabled { get; set; }
    }
}
