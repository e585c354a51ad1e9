/*
 * Wraps a list of EVTAFENColumn objects with lookup by position and by name, filtering by security
 * or data type, and loading of per-user permissions. The internal constructor builds one column
 * per DataColumn and pairs each with its DBColumnProperty. setColumnPermission and
 * setColumnPermissionAsync share one private method. It queries the combined rights of the current
 * user's groups for every column of a class and stores the result on the Permissions of each
 * matching column. The Filter methods return new collections created without an application, so
 * members that need m_Application must be called on the original collection.
 */
using TelneVia.DbProviderModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace TelneVia {
    public class EVTAFENColumns : IEnumerable<EVTAFENColumn> {

        private List<EVTAFENColumn> m_Columns;

        protected EVTAFENApplication m_Application;

        protected List<DBColumnProperty> m_DBColumnProperties;

        public EVTAFENColumns() {
            m_Columns = new List<EVTAFENColumn>();
        }
        
        public EVTAFENColumns(EVTAFENApplication a_Application) {
            m_Columns = new List<EVTAFENColumn>();
            m_Application = a_Application;
        }

        /// <summary>
        /// Matches each data column to the property whose ColumnName equals its name ignoring case;
        /// a column with no match gets null. a_DBColumnProperties must not be null, since
        /// FirstOrDefault is called on it.
        /// </summary>
        internal EVTAFENColumns(EVTAFENApplication a_Application, DataColumnCollection a_Columns, EVTAFENTable a_Table, List<DBColumnProperty> a_DBColumnProperties) : this(a_Application) {
            m_DBColumnProperties = a_DBColumnProperties;

            foreach (DataColumn Column in a_Columns)
                m_Columns.Add(new EVTAFENColumn(a_Application, Column, a_Table, m_DBColumnProperties.FirstOrDefault(p => string.Equals(p.ColumnName, Column.ColumnName, StringComparison.OrdinalIgnoreCase))));
        }



        #region IEnumerable<EVTAFENColumn> Members

        IEnumerator IEnumerable.GetEnumerator() {
            return (IEnumerator)m_Columns.GetEnumerator();
        }

        IEnumerator<EVTAFENColumn> IEnumerable<EVTAFENColumn>.GetEnumerator() {
            return (IEnumerator<EVTAFENColumn>)m_Columns.GetEnumerator();
        }

        #endregion

        public EVTAFENColumn this[int a_nIndex] {
            get {
                try {
                    // An out-of-range index is rethrown as an EVTAFENException.
                    return (EVTAFENColumn)m_Columns[a_nIndex];
                } catch (ArgumentOutOfRangeException) {
                    throw new EVTAFENException("Index was out of range");
                }
            }
        }

        public EVTAFENColumn this[string a_sColumnName] {
            get {
                // Case-insensitive linear search that returns the first match, or null when no
                // column has the name.
                foreach (EVTAFENColumn Column in m_Columns) {
                    if (string.Compare(Column.Name, a_sColumnName, true) == 0)
                        return Column;
                }
                return null;
            }
        }

        public void Add(EVTAFENColumn a_Column) {
            m_Columns.Add(a_Column);
        }

        public void Remove(string a_sColumnName) {
            try {
                // For an unknown name the indexer returns null and List.Remove removes nothing, so
                // no exception follows.
                m_Columns.Remove(this[a_sColumnName]);
            } catch (Exception e) {
                throw new EVTAFENException("Deleting error fro column [" + a_sColumnName + "]" + e);
            }
        }

        public void RemoveAt(int a_nIndex) {
            try {
                // An out-of-range index is ignored and nothing is removed.
                m_Columns.RemoveAt(a_nIndex);
            } catch (ArgumentOutOfRangeException) { }
        }

        public int Count {
            get {
                return m_Columns.Count;
            }
        }

        /// <summary>
        /// Fltra la collezione di colonne ritornandone un'altra che mantiene solo i colonna corrispondenti al tipo indicato
        /// </summary>
        /// <param name="a_eFilter">tipo di filtro</param>
        /// <returns>collezione filtrata</returns>
        public EVTAFENColumns Filter(ESecurityType a_eFilter) {
            // For All this returns the same instance, not a copy.
            if (a_eFilter == ESecurityType.All)
                return this;
            EVTAFENColumns Columns = new EVTAFENColumns();
            foreach (EVTAFENColumn Column in this) {
                EVTAFENColumnSecurityAttributes Attribute = Column.Security;
                bool Visible = Attribute.AllowToView;
                bool Locked = Attribute.AllowToEdit;
                bool Select = false;
                // Selection rules: Forbidden takes columns with neither right, View takes viewable
                // ones, Edit takes editable ones, and ViewEdit takes only those with both. For
                // example, a column that is viewable but not editable is selected by View only.
                // The rights come from Column.Security, so they reflect the current user's groups.
                if (a_eFilter == ESecurityType.Forbidden && !Visible && !Locked)
                    Select = true;
                if (a_eFilter == ESecurityType.View) {
                    if (Visible)
                        Select = true;
                }

                if (a_eFilter == ESecurityType.Edit) {
                    if (Locked)
                        Select = true;
                }

                if (a_eFilter == ESecurityType.ViewEdit) {
                    if (Visible) {
                        if (Locked)
                            Select = true;
                    }
                }
                if (Select)
                    Columns.Add(Column);
            }
            return Columns;
        }

        /// <summary>
        /// Filtra la collecction corrente di colonne per tipo di dato
        /// </summary>
        /// <param name="a_eFilter">tipo di dato</param>
        /// <returns>ritorna una nuova collection con le colonne corrispondenti</returns>
        public EVTAFENColumns Filter(EColumnDataType a_eFilter) {
            EVTAFENColumns Columns = new EVTAFENColumns();

            foreach (EVTAFENColumn Column in this) {
                // Exact DataType equality; the result shares the same column objects.
                if (Column.DataType == a_eFilter)
                    Columns.Add(Column);
            }
            return Columns;
        }

        /// <summary>
        /// Reverses a_nCount entries starting at a_nIndex; with a count of 2 this swaps two
        /// neighbours.
        /// </summary>
        internal void Reverse(int a_nIndex, int a_nCount) {
            m_Columns.Reverse(a_nIndex, a_nCount);
        }
        /// <summary>
        /// Case-sensitive, unlike the string indexer; returns -1 when no column has the name.
        /// </summary>
        internal int IndexByName(string a_sName) {
            for (int i = 0; i < Count; i++)
                if (a_sName == this[i].Name)
                    return i;
            return -1;
        }

        public Task setColumnPermissionAsync(string p_ClassCode) {
            return setColumnPermissionAsync(p_ClassCode, false);
        }

        public void setColumnPermission(string p_ClassCode) {
            // Passing p_sync true makes the private method use only synchronous calls. Its task is
            // therefore already complete when GetResult is called, which returns without waiting
            // on pending work.
            setColumnPermissionAsync(p_ClassCode, true).GetAwaiter().GetResult();
        }
        private async Task setColumnPermissionAsync(string p_ClassCode, bool p_sync) {
           
            // Without a current user, or when the provider skips security, columns keep their
            // existing Permissions.
            if(m_Application.CurrentUser == null || m_Application.DbProvider.SkipSecurity) {
                return; }

            // For the class whose $$Lista CodificaElemento equals p_ClassCode, collects per column
            // name the rights of every group the current user belongs to through $$S_Authority.
            // Each flag is cast to int, made non-negative with ABS and maxed across groups, so a
            // single granting group gives 1. For example, flags 0 and -1 from two groups give 1.
            var Query = string.Format(
                "select  {7}.{5}" 
                + ",max(ABS(cast({0}.{1} as int))) as {1}" 
                + ",MAX(ABS(cast({0}.{2} as int))) as {2}" 
                + " from {3} "
                + " inner join {4} on {3}.{5} = {4}.{6} " 
                + " inner join {7} on {3}.{8} = {7}.{9} "
                + " inner join {0} on {0}.{10} = {7}.{8}"
                + " inner join {11} on {0}.{12} = {11}.{12}"
                + " where  {11}.{13} = {15} and {4}.{14} = {16} "
                + " group by {7}.{5}",

                m_Application.DbProvider.ValidateName("$$S_ColumnSecurity")
                , m_Application.DbProvider.ValidateName("AllowToView")
                , m_Application.DbProvider.ValidateName("AllowToEdit")
                , m_Application.DbProvider.ValidateName("$$S_Tables")                     //3
                , m_Application.DbProvider.ValidateName("$$Lista")                        //4
                , m_Application.DbProvider.ValidateName("Name")                           //5
                , m_Application.DbProvider.ValidateName("NomeTabella")
                , m_Application.DbProvider.ValidateName("$$S_Columns")                    //7
                , m_Application.DbProvider.ValidateName("ID")                             //8
                , m_Application.DbProvider.ValidateName("TableID")
                , m_Application.DbProvider.ValidateName("ColumnID")
                , m_Application.DbProvider.ValidateName("$$S_Authority")
                , m_Application.DbProvider.ValidateName("GroupID")
                , m_Application.DbProvider.ValidateName("UserID")
                , m_Application.DbProvider.ValidateName("CodificaElemento")
                , m_Application.DbProvider.ValidateValue(m_Application.CurrentUser.ID)
                , m_Application.DbProvider.ValidateValue(p_ClassCode));

            DataTable dtSecurity;

            if (p_sync)
                dtSecurity = m_Application.DbProvider.GetTableData(Query);
            else
                dtSecurity = await m_Application.DbProvider.GetTableDataAsync(Query);

            // Each column gets a fresh permission object. It is assigned only when exactly one
            // result row has the column's name; otherwise the column's Permissions stay unchanged.
            foreach(var Column in m_Columns) {                
                var Perm = new EVTAFENUser.MDBColumnPermissions(Column, m_Application.CurrentUser);
                // Single quotes in the name are doubled so the DataTable filter expression stays a
                // valid string literal; for example, a'b becomes a''b.
                var SecurityRows = dtSecurity.Select(@"NAME = '" + (Column.Name ?? string.Empty).Replace("'", "''") + @"'");
                DataRow Security = null;
                if (SecurityRows.Length == 1)
                    Security = SecurityRows[0];

                if (Security != null) {
                    // A NULL flag leaves that state as the new MDBColumnPermissions object set it.
                    // A value that converts to true means Allowed, and anything else means Denied.
                    if(Security["AllowToView"] != DBNull.Value) {
                        if(Convert.ToBoolean(Security["AllowToView"]))
                            Perm.View = ESecurityState.Allowed;
                        else
                            Perm.View = ESecurityState.Denied;
                    }

                    if(Security["AllowToEdit"] != DBNull.Value) {
                        if(Convert.ToBoolean(Security["AllowToEdit"]))
                            Perm.Edit = ESecurityState.Allowed;
                        else
                            Perm.Edit = ESecurityState.Denied;
                    }

                    Column.Permissions = Perm;
                }
            }

        }
    }
}
