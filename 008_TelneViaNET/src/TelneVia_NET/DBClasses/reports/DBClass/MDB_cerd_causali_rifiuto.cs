/*
 * Maps cerd_causali_rifiuto, which pairs a segnalazione code with a CER code, and adds helpers
 * that insert one pair or delete a pair found by both codes.
 */
namespace TelneVia.DBClasses.cerd
{
    [MDB_DBClass_Def(TableName = "cerd_causali_rifiuto")]
    public class MDB_cerd_causali_rifiuto : MDB_DBClass
    {
        [MDB_DBColumn(Size = 6)]
        public string cod_segnalazione { get; set; }
        [MDB_DBColumn(Size = 6)]
        public string codice_cer { get; set; }
        [MDB_DBColumn]
        public int id { get; set; }

        public MDB_cerd_causali_rifiuto()
        {
            Initialize(this);
        }

        public MDB_cerd_causali_rifiuto(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        public void salva_nuova_causale(string cod_segnalazione, string codice_cer)
        {
            // Resets id to -1 so that an id left from an earlier load on this instance is not
            // reused for the new row.
            id = -1;
            this.cod_segnalazione = cod_segnalazione;
            this.codice_cer = codice_cer;

            Save_ToDB();
        }
        public void delete_cerd_causali_rifiuto(string cod_segnalazione, string codice_cerd)
        {
            // The codice_cerd argument is matched against the codice_cer column. Both values go
            // through Vv before entering the filter, and Delete_FromDB then acts on the row just
            // loaded.
            Load_FromDBFilter(string.Format(" cod_segnalazione = {0} and codice_cer = {1}", Vv(cod_segnalazione), Vv(codice_cerd)));
            Delete_FromDB();
        }
    }

}
