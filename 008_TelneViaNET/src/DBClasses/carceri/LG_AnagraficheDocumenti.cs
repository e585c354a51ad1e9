/*
 * Maps the LG_AnagraficheDocumenti link table, where each row ties one document to one person
 * record; Import_Scansioni reads the same table through its join when linking scans to people.
 */
namespace TelneVia.DBClasses.carceri
{
    [MDB_DBClass_Def(TableName = "LG_AnagraficheDocumenti", KeyFieldName = "id_documento_anagrafica")]
    public class LG_AnagraficheDocumenti : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id_documento_anagrafica { get; set; }
        [MDB_DBColumn()]
        public int? id_documento { get; set; }
        [MDB_DBColumn()]
        public int? id_anagrafica { get; set; }

        public LG_AnagraficheDocumenti() : base() { }
        public LG_AnagraficheDocumenti(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
