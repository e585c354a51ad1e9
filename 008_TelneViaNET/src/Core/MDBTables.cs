namespace TelneVia
{
    /// <summary>
    /// Collezione di tabelle, indicizzata per nome.
    /// </summary>
    public class MDBTables : MDBCollection<EVTAFENTable>
    {
        public MDBTables()
        {
        }

        protected override string GetIndexingProperty(EVTAFENTable a_Table)
        {
            return a_Table.Name;
        }
    }
}
