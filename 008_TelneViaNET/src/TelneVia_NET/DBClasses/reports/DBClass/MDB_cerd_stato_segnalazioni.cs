/*
 * Maps cerd_stato_segnalazioni as an id and a description of up to ten characters. Unlike the
 * other cerd classes, it names id as the key field explicitly.
 */
namespace TelneVia.DBClasses.cerd
{
    [MDB_DBClass_Def(TableName = "cerd_stato_segnalazioni", KeyFieldName ="id")]
    public class MDB_cerd_stato_segnalazioni : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }           
        [MDB_DBColumn(Size = 10)]
        public string descrizione { get; set; }
        


        public MDB_cerd_stato_segnalazioni()
        {
            Initialize(this);
        }

        public MDB_cerd_stato_segnalazioni(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }


    }

}
