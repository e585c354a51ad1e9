/*
 * Maps rows of the $$s_auth_provider table onto typed properties through MDB_DBColumn, with
 * HistoryEnabled set on the class attribute. Both constructors call Initialize(this) after the
 * base constructor, whether or not an MDBApplication is given.
 */
namespace TelneVia.Security.OpenID.AuthProvider
{
    [MDB_DBClass_Def(TableName = "$$s_auth_provider", HistoryEnabled = true)]
    public class MDBOAuthProvider : MDB_DBClass
    {
        #region Campi

        [MDB_DBColumn]
        public int id { get; set; }

        [MDB_DBColumn(Size = 250)]
        public string name { get; set; }

        [MDB_DBColumn(Size = 100)]
        public string icon { get; set; }

        [MDB_DBColumn]
        public int provider_type { get; set; }

        [MDB_DBColumn]
        public bool enabled { get; set; }

        /// <summary>
        /// Nullable here, while OAuthProvider carries group_id_new_users as a plain int. A null
        /// read from this class has no direct slot there.
        /// </summary>
        [MDB_DBColumn]
        public int? group_id_new_users { get; set; }

        [MDB_DBColumn]
        public bool is_custom { get; set; }

        #endregion

        #region Costruttori

        public MDBOAuthProvider()
            : base()
        {
            Initialize(this);
        }

        public MDBOAuthProvider(MDBApplication p_Application)
            : base(p_Application)
        {
            Initialize(this);
        }


        #endregion
    }
}
