/*
 * Maps trigger_regole rows: an id_tipo_regola, a name, a description, an attiva flag, a creation
 * date and user, a nome_tabella string and an optional id_regola_filtro. Both constructors call
 * Initialize(this) after the base constructor.
 */
using System;

namespace TelneVia.DBClasses.trigger
{
    [MDB_DBClass_Def(TableName = "trigger_regole")]
    public class trigger_regole : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_tipo_regola { get; set; }
        [MDB_DBColumn(Size = 250)]
        public string nome { get; set; }
        [MDB_DBColumn()]
        public string descrizione { get; set; }
        /// <summary>
        /// attiva is a non-nullable bool, so every row reads as either true or false.
        /// </summary>
        [MDB_DBColumn()]
        public bool attiva { get; set; }
        [MDB_DBColumn()]
        public DateTime data_creazione { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string nome_tabella { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string utente_creazione { get; set; }
        /// <summary>
        /// This column is nullable, so a rule may have no value here.
        /// </summary>
        [MDB_DBColumn()]
        public int? id_regola_filtro { get; set; }

        public trigger_regole() : base()
        {
            Initialize(this);
        }

        public trigger_regole(MDBApplication application) : base(application)
        {
            Initialize(this);
        }
    }
}
