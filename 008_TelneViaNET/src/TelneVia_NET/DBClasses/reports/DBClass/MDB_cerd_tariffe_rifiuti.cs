/*
 * Maps cerd_tariffe_rifiuti, one tariff per CER code, user type and comune code over a date range
 * from data_inizio to data_fine. It also offers a lookup of all tariffs for one CER code.
 */
using System;

namespace TelneVia.DBClasses.cerd
{
    [MDB_DBClass_Def(TableName = "cerd_tariffe_rifiuti")]
    public class MDB_cerd_tariffe_rifiuti : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn(Size = 6)]
        public string codice_cer { get; set; }
        [MDB_DBColumn]
        public int id_tipo_utenza { get; set; }
        [MDB_DBColumn(Size = 10)]
        public string codecomune { get; set; }
        [MDB_DBColumn]
        public DateTime data_inizio { get; set; }
        [MDB_DBColumn]
        public DateTime data_fine { get; set; }
        [MDB_DBColumn]
        public float tariffa { get; set; }


        public MDB_cerd_tariffe_rifiuti()
        {
            Initialize(this);
        }

        public MDB_cerd_tariffe_rifiuti(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        /// <summary>
        /// Builds a new list on this instance's MDBApp and loads every row whose codice_cer equals
        /// the argument, for any period. This object's own fields are neither read nor changed, and
        /// a code with no match gives an empty list.
        /// </summary>
        public MDB_DBClassList<MDB_cerd_tariffe_rifiuti> getListaRifiutiFiltrata(string p_code_cer)
        {
            MDB_DBClassList<MDB_cerd_tariffe_rifiuti> list_tariffe = new MDB_DBClassList<MDB_cerd_tariffe_rifiuti>(this.MDBApp);
            list_tariffe.Load_FromDB(string.Format("codice_cer = {0}",Vv(p_code_cer)));
            
            return list_tariffe;
        }
    }

}
