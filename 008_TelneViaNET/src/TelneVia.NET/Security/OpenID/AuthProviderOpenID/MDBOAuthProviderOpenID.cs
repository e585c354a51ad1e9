/*
 * Maps rows of the $$s_auth_provider_openid table onto typed properties through MDB_DBColumn,
 * holding OpenID settings for the provider given by auth_provider. Both constructors run
 * Initialize(this) after the base constructor. Unlike MDBOAuthProvider, its class attribute does
 * not set HistoryEnabled.
 */
namespace TelneVia.Security.OpenID.AuthProviderOpenID
{
    [MDB_DBClass_Def(TableName = "$$s_auth_provider_openid")]
    public class MDBOAuthProviderOpenID : MDB_DBClass
    {
        #region Campi

        [MDB_DBColumn]
        public int id { get; set; }

        [MDB_DBColumn]
        public int auth_provider { get; set; }

        /// <summary>
        /// icon and authorization_endpoint carry no Size in their attributes. The ids, secret,
        /// redirect uri and the other endpoints are sized 300, and the field_ names are sized 100.
        /// </summary>
        [MDB_DBColumn]
        public string icon { get; set; }

        [MDB_DBColumn(Size = 300)]
        public string tenant_id { get; set; }

        [MDB_DBColumn(Size = 300)]
        public string client_id { get; set; }

        [MDB_DBColumn(Size = 300)]
        public string client_secret { get; set; }

        [MDB_DBColumn(Size = 300)]
        public string redirect_uri { get; set; }

        [MDB_DBColumn]
        public string authorization_endpoint { get; set; }

        [MDB_DBColumn(Size = 300)]
        public string token_endpoint { get; set; }

        [MDB_DBColumn(Size = 300)]
        public string userinformation_endpoint { get; set; }

        [MDB_DBColumn(Size = 300)]
        public string jwks_endpoint { get; set; }

        [MDB_DBColumn(Size = 300)]
        public string issuer_endpoint { get; set; }

        /// <summary>
        /// Neither revoke_endpoint nor icon appears in OAuthProviderOpenID, so a copy between the
        /// two types by matching names has no slot for them.
        /// </summary>
        [MDB_DBColumn(Size = 300)]
        public string revoke_endpoint { get; set; }

        [MDB_DBColumn(Size = 100)]
        public string field_username { get; set; }

        [MDB_DBColumn(Size = 100)]
        public string field_name { get; set; }

        [MDB_DBColumn(Size = 100)]
        public string field_surname { get; set; }

        [MDB_DBColumn(Size = 100)]
        public string field_picture { get; set; }

        [MDB_DBColumn(Size = 100)]
        public string field_email { get; set; }

        /// <summary>
        /// enabled, is_android and is_admin are bool columns that line up by name and type with the
        /// flags in OAuthProviderOpenID.
        /// </summary>
        [MDB_DBColumn]
        public bool enabled { get; set; } 

        [MDB_DBColumn]
        public bool is_android { get; set; }

        [MDB_DBColumn]
        public bool is_admin { get; set; }

        #endregion

        #region Costruttori

        public MDBOAuthProviderOpenID() : base()
        {
            Initialize(this);
        }

        public MDBOAuthProviderOpenID(MDBApplication application)
            : base(application)
        {
            Initialize(this);
        }

        #endregion
    }
}
