/*
 * Maps cerd_tipi_causali, a lookup table of numeric ids with descriptions of up to 150 characters.
 */
namespace TelneVia.DBClasses.cerd
{
    [MDB_DBClass_Def(TableName = "cerd_tipi_causali")]
    public class MDB_cerd_tipi_causali : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn(Size = 150)]
        public string descrizione { get; set; }

        public MDB_cerd_tipi_causali()
        {
            Initialize(this);
        }

        public MDB_cerd_tipi_causali(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }

}
