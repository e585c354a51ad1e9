/*
 * Records each imported class element in the class_import_changelog table and answers whether a
 * class has already been imported. An element counts as imported when a changelog row for its
 * class code holds the same MD5 hash of the element's XML text. InsertClassImport writes the hash
 * that IsClassImported later compares.
 */
namespace TelneVia {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using MDB_DB_Utils;

    public static class ClassImportChangelog {
        /// <summary>
        /// Table name shared by the model attribute and the query in IsClassImported.
        /// </summary>
        private const string TABLE_NAME = "class_import_changelog";

        [MDB_DBClass_Def(TableName = TABLE_NAME, KeyFieldName = "id")]
        public class ClassImportChangelogModel : MDB_DBClass {
            [MDB_DBColumn]
            public int id { get; set; }
            [MDB_DBColumn]
            public string filename { get; set; }
            [MDB_DBColumn(Size = 5)]
            public string class_code { get; set; }
            [MDB_DBColumn]
            public DateTime import_date { get; set; }
            [MDB_DBColumn]
            public string checksum { get; set; }

            public ClassImportChangelogModel() : base() { }
            /// <summary>
            /// Constructor used for rows written to the database; it passes the application to the
            /// base and calls Initialize on the new instance.
            /// </summary>
            public ClassImportChangelogModel(MDBApplication p_Application) : base(p_Application) { Initialize(this); }
        }

        /// <summary>Registra nel changelog un avvenuta importazione di una classe.</summary>
        public static void InsertClassImport(MDBApplication p_app, XElement p_classElement, string p_filename, string p_classCode) {
            // Hashes the same ToString() form that IsClassImported hashes, so the two checksums
            // match only for identical element text.
            new ClassImportChangelogModel(p_app) {
                filename = p_filename,
                class_code = p_classCode,
                import_date = DateTime.Now,
                checksum = MDBUtilities.MD5_Hash(p_classElement.ToString())
            }.Save_ToDB();
        }

        /// <summary>Verifica se la classe è gia stata importata.</summary>
        public static bool IsClassImported(MDBApplication p_app, XElement p_classElement, string p_classCode) {
            // A code may have several rows, one per imported version of its element.
            string l_query = $"SELECT * FROM {p_app.db.ValidateName(TABLE_NAME)} WHERE {p_app.db.ValidateName("class_code")} = {p_app.db.ValidateValue(p_classCode)}";
            List<ClassImportChangelogModel> l_changelogs = p_app.db.GetData<ClassImportChangelogModel>(l_query).ToList();
            string l_checksum = MDBUtilities.MD5_Hash(p_classElement.ToString());
            // Any attribute or child change in the element alters the hash, so a changed element
            // is imported again.
            return l_changelogs.Any(l_changelog => l_changelog.checksum == l_checksum);
        }
    }
}
