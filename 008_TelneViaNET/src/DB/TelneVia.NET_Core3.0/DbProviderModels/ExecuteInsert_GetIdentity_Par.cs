/*
 * Insert arguments extended with ID_FieldName, the name of an id field.
 */
namespace TelneVia.DbProviderModels
{
    public class ExecuteInsert_GetIdentity_Par: ExecuteInsert_Par
    {
        public string ID_FieldName { get; set; }
    }
}
