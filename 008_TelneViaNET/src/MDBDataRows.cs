/*
 * Holds the in-memory rows of one MDBClass's table as MDBDataRow objects and routes updates and
 * deletes through them. Load copies the table's current System.Data rows into m_DataRows,
 * replacing what was there. Rows can be reached by index, by a map of key-column values or by
 * their Key string. The class keeps its own cursor for the IEnumerator members, separate from the
 * enumerator returned by GetEnumerator. Single-row updates and RemoveAll run inside transactions
 * of the application's DbProvider, while Update and Remove open none here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TelneVia {
    public class MDBDataRows : IEnumerable, IEnumerator {

        /* VARIABLES */

        private MDBApplication m_Application;
        /// <summary>
        /// Order follows the source table rows plus any rows added later. The indexes used by
        /// UpdateAt, Remove and the int indexer refer to this order.
        /// </summary>
        private List<MDBDataRow> m_DataRows;
        private MDBTable m_Table;
        private MDBClass m_Class;
        /// <summary>
        /// Key columns are read once in the constructor. The key lookups below compare only these
        /// columns.
        /// </summary>
        private MDBColumns m_KeyColumns;
        /// <summary>
        /// null means field logging is off; see LoggedFields.
        /// </summary>
        private List<string> m_arLoggedFileds;
        private string m_sEntryAssembly;

        /* PRIVATE */

        private int m_nEnumerator = -1;

        /* CONSTRUCTORS */

        internal MDBDataRows(MDBApplication a_Application, MDBClass a_Class) {
            m_Application = a_Application;
            m_Class = a_Class;
            m_Table = a_Class.Table;
            m_KeyColumns = a_Class.GetKeyColumns();
            m_sEntryAssembly = FormEntryAssemblyName();
            m_DataRows = new List<MDBDataRow>();
        }

        /* PUBLIC */
        internal void Load() {
            CopyRows(m_Table.Rows);
        }

        /// <summary>
        /// Returns the list's own enumerator, which is independent of m_nEnumerator, so foreach
        /// does not move the Current cursor.
        /// </summary>
        public IEnumerator GetEnumerator() {
            return m_DataRows.GetEnumerator();
        }

        public object Current {
            get {
                // Reading Current before the first MoveNext moves the cursor to row 0 itself. With
                // no rows the index stays -1 and the list indexer throws.
                if (m_nEnumerator == -1 && m_DataRows.Count > 0)
                    return m_DataRows[++m_nEnumerator];
                return m_DataRows[m_nEnumerator];
            }
        }

        public bool MoveNext() {
            // Increments even past the end, so after returning false it keeps returning false
            // until Reset or MoveFirst.
            return ++m_nEnumerator < m_DataRows.Count;
        }

        public void Reset() {
            m_nEnumerator = -1;
        }

        /* PRIVATE */
        private static string FormEntryAssemblyName() {
            // Shortens AppDomain.CurrentDomain.FriendlyName to at most 16 characters. Names of 16
            // characters or fewer come back unchanged, extension included. Longer names lose a
            // trailing .exe or .dll and are then cut to 16: MyLongApplicationName.exe (25
            // characters) becomes MyLongApplicationName and then MyLongApplicatio.
            const string sExeDllExtension = ".exe";
            string sAssemblyName = AppDomain.CurrentDomain.FriendlyName;
            if (sAssemblyName.Length <= 16)
                return sAssemblyName;

            // извлекаем расширение файла
            string sEntryAssemblyExtension = sAssemblyName.Substring(sAssemblyName.Length - sExeDllExtension.Length, sExeDllExtension.Length);

            // отчищаем имя сборки от .exe или .dll
            if (sEntryAssemblyExtension == ".exe" || sEntryAssemblyExtension == ".dll")
                sAssemblyName = sAssemblyName.Substring(0, (sAssemblyName.Length - sExeDllExtension.Length));

            // ограничиваем размер имени сборки 16-ю символами
            if (sAssemblyName.Length > 16)
                return sAssemblyName.Substring(0, 16);

            return sAssemblyName;
        }

        private void CopyRows(System.Data.DataRowCollection a_Rows) {
            // Clearing first makes Load a full replacement. Each new MDBDataRow is given this
            // collection as its owner.
            m_DataRows.Clear();
            foreach (System.Data.DataRow row in a_Rows)
                m_DataRows.Add(new MDBDataRow(m_Application, this, row, m_Class));
        }

        private bool IsKeysEquals(MDBDataRow a_Row, MDBMap a_KeyValues) {
            foreach (MDBColumn column in m_KeyColumns) {
                string sKey = column.Name;
                // Compares with Equals rather than the ToString comparison used by the MDBMap
                // indexer, so the two lookups can disagree when value types differ.
                if (!a_Row[sKey].Equals(a_KeyValues[sKey]))
                    return false;
            }
            return true;
        }

        internal void Clear() {
            m_DataRows.Clear();
        }

        internal string EntryAssembly {
            get { return m_sEntryAssembly; }
        }

        internal int IndexOf(MDBDataRow a_Row) {
            return m_DataRows.IndexOf(a_Row);
        }

        internal int IndexByKeyValues(MDBMap a_KeyValues) {
            // Linear scan returning the first matching index, or -1 when none matches.
            for (int i = 0; i < m_DataRows.Count; i++)
                if (IsKeysEquals(m_DataRows[i], a_KeyValues))
                    return i;
            return -1;
        }

        public void MoveFirst() {
            m_nEnumerator = 0;
        }

        public void MoveLast() {
            // On an empty collection this sets -1, the before-first position.
            m_nEnumerator = m_DataRows.Count - 1;
        }

        public void MovePrevious() {
            // Stops at 0; it never moves before the first row.
            if (m_nEnumerator > 0)
                m_nEnumerator--;
        }

        internal bool EnabledLog {
            get {
                // An empty list counts as disabled, the same as null.
                if (m_arLoggedFileds == null || m_arLoggedFileds.Count == 0)
                    return false;
                return true;
            }
        }

        internal List<string> LoggedFields {
            get {
                // Reading creates an empty list that callers may fill directly. EnabledLog stays
                // false until that list has entries.
                if (m_arLoggedFileds == null)
                    m_arLoggedFileds = new List<string>();
                return m_arLoggedFileds;
            }
            set {
                // Assigning null or an empty list switches logging off. Otherwise the names are
                // copied in the given order, keeping only those the table has a column for.
                // Unknown names are dropped without an error.
                if (value == null || value.Count == 0) {
                    m_arLoggedFileds = null;
                    return;
                }
                if (m_arLoggedFileds == null)
                    m_arLoggedFileds = new List<string>(value.Count);
                else
                    m_arLoggedFileds.Clear();
                MDBColumns columns = m_Table.GetColumns();
                foreach (string sColumnName in value) {
                    if (columns[sColumnName] != null)
                        m_arLoggedFileds.Add(sColumnName);
                }
            }
        }

        internal void AddToCollection(MDBDataRow a_Row) {
            m_DataRows.Add(a_Row);
        }

        internal void DeleteFromCollection(MDBDataRow a_Row) {
            m_DataRows.Remove(a_Row);
        }

        /* PUBLIC PROPERTIES */

        /// <summary>
        /// Возвращает значение приложения к которому относятся данные.
        /// </summary>
        public MDBApplication Application {
            get { return m_Application; }
        }

        public MDBClass Class {
            get { return m_Class; }
        }

        /// <summary>
        /// Возвращает количество строк в таблице.
        /// </summary>
        public int Count {
            get { return m_DataRows.Count; }
        }

        public MDBClassDataProvider DataProvider {
            get { return m_Class.DataProvider; }
        }

        /// <summary>
        /// Создает новую строку данных таблицы.
        /// </summary>
        /// <returns>Созданная строка данных таблицы.</returns>
        public MDBDataRow NewRow() {
            // The new row is not added to m_DataRows here.
            return new MDBDataRow(this, m_Table, m_Class);
        }

        /// <summary>
        /// Обновляет данные таблицы.
        /// Будут выполнены все SQL-операции по изменению данных.
        /// </summary>
        public void Update() {
            try {
                // Only rows flagged IsModified are sent, in collection order, with no transaction
                // opened here. If one fails, the rows before it have already had Update called.
                // Both catches wrap the error with this collection as context.
                foreach (MDBDataRow DataRow in m_DataRows) {
                    if (DataRow.IsModified)
                        DataRow.Update();
                }
            }
            catch (MDBException E) {
                throw new MDBException(this, "can't update table", E);
            }
            catch (Exception E) {
                throw new MDBException(this, "can't update table", E);
            }
        }

        /// <summary>
        /// Обновляет данные в выбранной строке.
        /// Будут выполнены все SQL-операции по изменению данных.
        /// </summary>
        /// <param name="a_KeyValues">Объект MDBMap, содержащий описание первичного ключа в требуемой строке</param>
        public void UpdateAt(MDBMap a_KeyValues) {
            DbBaseProvider dbProvider = m_Application.DbProvider;
            try {
                // The lookup happens inside the transaction. When no row matches, the empty
                // transaction is committed and the method returns.
                dbProvider.BeginTransaction();
                int nIndex = IndexByKeyValues(a_KeyValues);
                MDBDataRow drToUpadate = nIndex == -1 ? null : m_DataRows[nIndex];
                if (drToUpadate == null) {
                    dbProvider.CommitTransaction();
                    return;
                }
                drToUpadate.Update();
                dbProvider.CommitTransaction();
            }
            catch (MDBException E) {
                dbProvider.RollbackTransaction();
                throw new MDBException("[MDBDataRows]: can't update record", E);
            }
            catch (Exception E) {
                dbProvider.RollbackTransaction();
                throw new MDBException("[MDBDataRows]: can't update record", E);
            }
        }

        /// <summary>
        /// Обновляет данные в выбранной строке.
        /// Будут выполнены все SQL-операции по изменению данных.
        /// </summary>
        /// <param name="a_nIndex">Индекс обновляемой строки данных таблицы</param>
        public void UpdateAt(int a_nIndex) {
            DbBaseProvider dbProvider = m_Application.DbProvider;
            try {
                dbProvider.BeginTransaction();
                // The range check throws inside the try, so it also rolls back and ends up as the
                // inner exception of the rethrown MDBException.
                if (a_nIndex < 0 || a_nIndex >= m_DataRows.Count)
                    throw new MDBException("[MDBDataRows]: can't update row. Index is out of range");
                m_DataRows[a_nIndex].Update();
                dbProvider.CommitTransaction();
            }
            catch (MDBException E) {
                dbProvider.RollbackTransaction();
                throw new MDBException("[MDBDataRows]: can't update record", E);
            }
            catch (Exception E) {
                dbProvider.RollbackTransaction();
                throw new MDBException("[MDBDataRows]: can't update record", E);
            }
        }

        /// <summary>
        /// Удаляет строку из таблицы.
        /// </summary>
        /// <param name="a_nIndex">Индекс удаляемой строки данных таблицы</param>
        public void Remove(int a_nIndex) {
            try {
                if (a_nIndex < 0 || a_nIndex >= m_DataRows.Count)
                    throw new MDBException(this, "can't delete row. Index is out of range");
                // Deletion is delegated to the row; this method does not touch m_DataRows itself.
                m_DataRows[a_nIndex].Delete(true);
            }
            catch (MDBException E) {
                throw new MDBException(this, "can't delete record", E);
            }
            catch (Exception E) {
                throw new MDBException(this, "can't delete record", E);
            }
        }

        public void Remove(MDBMap a_KeyValues) {
            try {
                // A key map that matches no row is ignored. Errors from Remove(int) are wrapped a
                // second time here.
                int index = IndexByKeyValues(a_KeyValues);
                if (index == -1)
                    return;
                Remove(index);
            }
            catch (MDBException E) {
                throw new MDBException(this, "row removing error", E);
            }
            catch (Exception E) {
                throw new MDBException(this, "row removing error", E);
            }
        }

        /// <summary>
        /// Удаляет все строки таблицы.
        /// </summary>
        public void RemoveAll() {
            try {
                m_Application.DbProvider.BeginTransaction();
                // Deletes every row of the table in the database, not only the loaded ones. The
                // local list is cleared only after the commit, so a failure leaves it as it was.
                string sql = string.Format("delete from {0}", m_Application.DbProvider.ValidateName(m_Table.Name));
                m_Application.DbProvider.ExecuteCommand(sql);
                m_Application.DbProvider.CommitTransaction();
                m_DataRows.Clear();
            }
            catch (MDBException E) {
                m_Application.DbProvider.RollbackTransaction();
                throw new MDBException(this, "can't remove all records.", E);
            }
            catch (Exception E) {
                m_Application.DbProvider.RollbackTransaction();
                throw new MDBException(this, "can't remove all records.", E);
            }
        }

        /// <summary>
        /// Возвращает строку таблицы, заданной мапой ключевых полей.
        /// </summary>
        /// <value>Объект данных MDBDataRow</value>
        public MDBDataRow this[MDBMap a_KeyValues] {
            get {
                foreach (MDBDataRow DataRow in m_DataRows) {
                    bool bFound = true;
                    foreach (MDBColumn column in m_KeyColumns) {
                        string sKeyName = column.Name;
                        // Compares the ToString text of both values, so key values of different
                        // types with the same text match. Returns the first such row, or null.
                        if (a_KeyValues[sKeyName].ToString() != DataRow[sKeyName].ToString()) {
                            bFound = false;
                            break;
                        }
                    }
                    if (bFound)
                        return DataRow;
                }
                return null;
            }
        }

        /// <summary>
        /// Возвращает строку таблицы, заданной индексом в таблице данных.
        /// </summary>
        /// <value>Объект данных MDBDataRow</value>
        public MDBDataRow this[int a_nIndex] {
            get {
                if (a_nIndex < 0 || a_nIndex >= m_DataRows.Count)
                    throw new MDBException(this, "index is out of range");
                return m_DataRows[a_nIndex];
            }
        }

        /// <summary>
        /// Возвращает строку таблицы с заданным ключом строки.
        /// </summary>
        /// <value>Объект данных MDBDataRow</value>
        public MDBDataRow this[string a_sKey] {
            get {
                // Case-sensitive comparison of Key; returns the first match or null.
                return m_DataRows.Find(Row => string.Compare(Row.Key, a_sKey, false) == 0);
            }
        }

        /// <summary>
        /// Отменяет все локальные изменения в объекте данных.
        /// </summary>
        public void RejectAllChanges() {
            // Only modified rows are reverted, and nothing is sent to the database.
            foreach (MDBDataRow DataRow in m_DataRows)
                if (DataRow.IsModified)
                    DataRow.RejectChanges();
        }
    }
}
