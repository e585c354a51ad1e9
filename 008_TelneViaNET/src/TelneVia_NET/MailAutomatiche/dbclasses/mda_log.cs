/*
 * Maps $$ma_log, one row per automatic mail event: the table and field, old and new values of up
 * to 255 characters, the recipient, text, time, an error flag and notes.
 */
using System;

namespace TelneVia.MailAutomatiche
{
    [MDB_DBClass_Def(TableName = "$$ma_log")]
    public class MDB_ma_log : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }

        [MDB_DBColumn(Size = 50)]
        public string nometabella { get; set; }

        [MDB_DBColumn(Size = 64)]
        public string nomecampo { get; set; }

        [MDB_DBColumn(Size = 255)]
        public string vecchio_valore { get; set; }

        [MDB_DBColumn(Size = 255)]
        public string nuovo_valore { get; set; }

        [MDB_DBColumn(Size = 250)]
        public string destinatario { get; set; }

        [MDB_DBColumn]
        public string testo { get; set; }

        [MDB_DBColumn]
        public DateTime data { get; set; }

        /// <summary>
        /// errore is a plain bool, so every row records whether the send failed.
        /// </summary>
        [MDB_DBColumn]
        public bool errore { get; set; }

        [MDB_DBColumn]
        public string note { get; set; }

        public MDB_ma_log() { }
        public MDB_ma_log(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
