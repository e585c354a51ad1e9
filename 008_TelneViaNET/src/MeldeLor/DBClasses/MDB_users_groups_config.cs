/*
 * Maps the users_groups_config and users_groups_config_section tables onto two classes derived
 * from MDB_DBClass. Each column is a property marked MDB_DBColumn, and strings carry their
 * declared Size. All four constructors pass the new instance to Initialize after the base
 * constructor, with or without an MDBApplication.
 */
namespace TelneVia.DBClasses.UsersGroupsConfig
{
    [MDB_DBClass_Def(TableName = "users_groups_config")]
    public class MDB_users_groups_config : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_sezione { get; set; }
        /// <summary>
        /// The column is declared with a size of 150 characters.
        /// </summary>
        [MDB_DBColumn(Size = 150)]
        public string chiave_riferimento { get; set; }
        [MDB_DBColumn]
        public int? groupid { get; set; }
        [MDB_DBColumn]
        public int? userid { get; set; }


        
        public MDB_users_groups_config() : base()
        {
            Initialize(this);
        }

        public MDB_users_groups_config(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }

    [MDB_DBClass_Def(TableName = "users_groups_config_section")]
    public class MDB_users_groups_config_section : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        /// <summary>
        /// The column is declared with a size of 50 characters.
        /// </summary>
        [MDB_DBColumn(Size = 50)]
        public string nome_sezione { get; set; }
        


        
        public MDB_users_groups_config_section() : base()
        {
            Initialize(this);
        }

        public MDB_users_groups_config_section(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
