/*
 * Maps the menu table onto the menu class. Each MDB_DBColumn property is a column, and strings
 * carry their declared Size, from 50 up to 1000 for user_authorization. The nullable ints
 * position, type, device_type and options allow missing values. Both constructors hand the
 * instance to Initialize after the base constructor, one with an MDBApplication and one without.
 */
using TelneVia.DBClasses;

namespace TelneVia.DBClasses
{
    [MDB_DBClass_Def(TableName = "menu")]
    public class menu : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_application { get; set; }
        [MDB_DBColumn(Size = 200)]
        public string section { get; set; }

        [MDB_DBColumn(Size = 50)]
        public string function_name { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string text { get; set; }
        [MDB_DBColumn(Size = 400)]
        public string link { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string image { get; set; }
        [MDB_DBColumn]
        public bool enabled { get; set; }
        /// <summary>
        /// id_parent is a non-nullable int, so every row holds a number here, unlike position or
        /// type.
        /// </summary>
        [MDB_DBColumn]
        public int id_parent { get; set; }
        /// <summary>
        /// This is the widest string column of the class, declared at 1000 characters.
        /// </summary>
        [MDB_DBColumn(Size = 1000)]
        public string user_authorization { get; set; }
        [MDB_DBColumn]
        public int? position { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string target { get; set; }
        [MDB_DBColumn]
        public int? type { get; set; }
        [MDB_DBColumn]
        public int? device_type { get; set; }
        [MDB_DBColumn]
        public int? options { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string color { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string size { get; set; }
        [MDB_DBColumn(Size = 250)]
        public string note { get; set; }
        [MDB_DBColumn]
        public bool header { get; set; }


        public menu() : base()
        {
            Initialize(this);
        }

        public menu(MDBApplication application) : base(application)
        {
            Initialize(this);
        }
    }
}
