/*
 * Holds the OpenID connection settings for one provider: client and tenant ids, client secret,
 * redirect uri, five endpoints, the field names for username, email, name, surname and picture,
 * and the enabled, is_android and is_admin flags.
 */
namespace TelneVia.DbProviderModels.Security.OpenID
{
    public class OAuthProviderOpenID
    {
        /// <summary>
        /// id is nullable, so a record with no id can be told apart from one whose id is zero,
        /// while auth_provider is a required int.
        /// </summary>
        public int? id { get; set; }
        public int auth_provider { get; set; }
        public string client_id { get; set; }
        public string tenant_id { get; set; }
        public string client_secret { get; set; }
        public string redirect_uri { get; set; }
        public string authorization_endpoint { get; set; }
        public string token_endpoint { get; set; }
        public string userinformation_endpoint { get; set; }
        public string jwks_endpoint { get; set; }
        public string issuer_endpoint { get; set; }
        public string field_username { get; set; }
        public string field_email { get; set; }
        public string field_name { get; set; }
        public string field_surname { get; set; }
        public string field_picture { get; set; }
        public bool enabled { get; set; }
        public bool is_android { get; set; }
        public bool is_admin { get; set; }
    }
}
