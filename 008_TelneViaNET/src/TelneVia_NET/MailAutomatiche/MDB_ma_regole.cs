using System;

namespace TelneVia.MailAutomatiche
{
    [MDB_DBClass_Def(TableName = "$$ma_regole")]
    public class MDB_ma_regole : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }

        [MDB_DBColumn(Size = 100)]
        public string nome_regola { get; set; }

        [MDB_DBColumn]
        public int id_modello { get; set; }

        [MDB_DBColumn]
        public int id_tipo_destinatario { get; set; }

        [MDB_DBColumn(Size = 50)]
        public string nometabella { get; set; }

        [MDB_DBColumn(Size = 64)]
        public string nomecampo { get; set; }

        [MDB_DBColumn(Size = 255)]
        public string vecchio_valore { get; set; }

        [MDB_DBColumn(Size = 255)]
        public string nuovo_valore { get; set; }

        [MDB_DBColumn]
        public string espressione { get; set; }

        [MDB_DBColumn(Size = 250)]
        public string mail { get; set; }

        [MDB_DBColumn(Size = 50)]
        public string utente_creazione { get; set; }

        public MDB_ma_regole() { Initialize(this); }
        public MDB_ma_regole(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        /// <summary>
        /// Verifica se il cambio di valore del campo soddisfa la regola: un valore vuoto nella regola vale per qualsiasi valore.
        /// </summary>
        public bool CheckCondizioneCambioCampo(object p_vecchiovalore, object p_nuovovalore)
        {
            return CheckValore(vecchio_valore, p_vecchiovalore) && CheckValore(nuovo_valore, p_nuovovalore)
                && !string.Equals(MDBUtilities.ToString(p_vecchiovalore), MDBUtilities.ToString(p_nuovovalore));
        }

        private static bool CheckValore(string p_regola, object p_valore)
        {
            return string.IsNullOrEmpty(p_regola) || string.Equals(p_regola.Trim(), MDBUtilities.ToString(p_valore).Trim(), StringComparison.InvariantCultureIgnoreCase);
        }
    }

    [MDB_DBClass_Def(TableName = "$$ma_destinatari")]
    public class MDB_ma_destinatari : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }

        [MDB_DBColumn]
        public int id_regola { get; set; }

        [MDB_DBColumn]
        public int? user_id { get; set; }

        [MDB_DBColumn]
        public int? group_id { get; set; }

        public MDB_ma_destinatari() { Initialize(this); }
        public MDB_ma_destinatari(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
