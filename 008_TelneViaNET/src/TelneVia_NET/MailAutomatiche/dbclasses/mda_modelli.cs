/*
 * Maps $$ma_modelli, the mail templates: a description, the table the template applies to, a
 * default flag, the body text, and the sender, subject and sender alias of up to 250 characters
 * each.
 */
namespace TelneVia.MailAutomatiche
{
    [MDB_DBClass_Def(TableName = "$$ma_modelli")]
    public class MDB_ma_modelli : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }

        [MDB_DBColumn(Size = 50)]
        public string descrizione { get; set; }

        [MDB_DBColumn(Size = 50)]
        public string nometabella { get; set; }

        /// <summary>
        /// Each template keeps its own default flag, and nothing in this class limits how many rows
        /// set it.
        /// </summary>
        [MDB_DBColumn]
        public bool template_predefinito { get; set; }

        [MDB_DBColumn]
        public string testo { get; set; }

        [MDB_DBColumn(Size = 250)]
        public string mittente { get; set; }

        [MDB_DBColumn(Size = 250)]
        public string soggetto { get; set; }

        [MDB_DBColumn(Size = 250)]
        public string alias_mittente { get; set; }

        public MDB_ma_modelli() { }

        public MDB_ma_modelli(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }




    }
}
