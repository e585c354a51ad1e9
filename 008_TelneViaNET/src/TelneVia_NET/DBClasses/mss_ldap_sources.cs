/*
 * Maps the $$S_LDAP_Sources table, one row per LDAP source, with its name, enabled flag, an
 * optional group for new users, an optional last sync time and a description.
 */
using System;

namespace TelneVia.DBClasses
{
    [MDB_DBClass_Def(TableName = "$$S_LDAP_Sources")]
    public class MDB_S_LDAP_Sources : MDB_DBClass
    {
        [MDB_DBColumn]
        public int ID { get; set; }

        [MDB_DBColumn(Size = 150)]
        public string Name { get; set; }

        [MDB_DBColumn]
        public bool Enabled { get; set; }

        /// <summary>
        /// Null when no group is set for new users.
        /// </summary>
        [MDB_DBColumn]
        public int? GroupID_New_Users { get; set; }

        [MDB_DBColumn]
        public DateTime? LastSync { get; set; }

        [MDB_DBColumn]
        public string Description { get; set; }
        
        public MDB_S_LDAP_Sources()
        {
            Initialize(this);
        }

        public MDB_S_LDAP_Sources(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
