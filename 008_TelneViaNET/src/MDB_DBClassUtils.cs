/*
 * Builds a database table from a class's metadata by reflection. The table name and key field come
 * from the class's MDB_DBClass_Def attribute, and the columns come from the public properties that
 * carry MDB_DBColumn. Each property type is mapped to a column data type, the key flag is set by a
 * name match, and the column list is passed to the application's DbProvider. A missing class
 * attribute, an unsupported property type or a class with no column properties throws before the
 * provider is called.
 */
namespace TelneVia
{
    public static class MDB_DBClassUtils
    {
        public static MDBTable CreateTable(MDBApplication p_app, System.Type p_dbClassDef, bool p_bIsClass)
        {
            // Passing false means attributes declared on base classes are not seen, and when
            // several are present only the first is used.
            object[] l_attr = p_dbClassDef.GetCustomAttributes(typeof(MDB_DBClass_Def), false);

            if (l_attr.Length == 0)
                throw new System.Exception(p_dbClassDef.FullName + " doesn't have a MDB_DBClass_Def attribute.");

            MDB_DBClass_Def l_dbClassDef = (MDB_DBClass_Def)l_attr[0];
            string l_strTableName = l_dbClassDef.TableName;
            string l_strKeyFieldName = l_dbClassDef.KeyFieldName;


            MDBColumns l_cols = new MDBColumns(p_app);

            foreach (System.Reflection.PropertyInfo l_prop in p_dbClassDef.GetProperties())
            {
                object[] l_colAttr = l_prop.GetCustomAttributes(typeof(MDB_DBColumn), false);

                // Properties without MDB_DBColumn are skipped silently and become no column.
                if (l_colAttr.Length == 0)
                    continue;

                MDB_DBColumn l_dbColDef = (MDB_DBColumn)l_colAttr[0];
                EColumnDataType l_eDataType = EColumnDataType.Unrecognized;
                bool l_bIsKey = false;

                // String maps to Char, and DateTime, int and bool map to DateTime, Int and
                // Boolean, nullable or not. Any other type, such as long or decimal, throws and
                // stops the whole table.
                if (l_prop.PropertyType == typeof(string))
                    l_eDataType = EColumnDataType.Char;

                else if (l_prop.PropertyType == typeof(System.DateTime) || l_prop.PropertyType == typeof(System.DateTime?))
                    l_eDataType = EColumnDataType.DateTime;

                else if (l_prop.PropertyType == typeof(int) || l_prop.PropertyType == typeof(int?))
                    l_eDataType = EColumnDataType.Int;

                else if (l_prop.PropertyType == typeof(bool) || l_prop.PropertyType == typeof(bool?))
                    l_eDataType = EColumnDataType.Boolean;

                else
                {
                    throw new System.NotSupportedException("Column '" + l_prop.Name + "' unsupported type: " + l_prop.PropertyType.FullName);
                }



                // This is an exact, case-sensitive name match, so if no property matches
                // KeyFieldName no column is flagged as key.
                if (l_prop.Name == l_strKeyFieldName)
                    l_bIsKey = true;

                l_cols.Add(new MDBColumn(
                    l_prop.Name,
                    l_eDataType,
                    l_dbColDef.Size,
                    false,
                    l_bIsKey,
                    l_dbColDef.AllowNull,
                    false
                    ));
            }

            if (l_cols.Count == 0)
                throw new System.Exception(p_dbClassDef.FullName + " doesn't have any properties with a MDB_DBColumn attribute.");

            return p_app.DbProvider.CreateTable(l_strTableName, l_cols, p_bIsClass);
        }
    }
}
