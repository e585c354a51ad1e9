/*
 * Maps rows of the $$GridLayouts table to MDBGridLayout objects, each holding a saved grid layout
 * for one class: column order, sort, widths, grouping, hidden columns and groups, filter, page
 * size, panel flags and owner. Column settings are kept as bracketed comma lists read from the
 * row. The collection properties parse these lists lazily against the table's columns and cache
 * the result, and each setter writes the new text back through UpdateField, keyed by the layout's
 * ID. Static helpers insert new rows and read back their ID inside a transaction, while sharing
 * with users lives in $$GridLayoutsCondivisi. MDBGridLayouts loads the layouts the current user
 * may see for one class, and MDBGroupLayout does similar create-and-update work on rows of
 * $$GroupLayouts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace TelneVia
{
    /// <remarks>
    /// MDBGridLayout class
    /// </remarks>
    public class MDBGridLayout
    {
		#region Construction
		//-------------------------------------------------------------------
		public MDBGridLayout ()
		{
		}
		//-------------------------------------------------------------------
		public MDBGridLayout(MDBApplication a_Application, MDBTable a_Table, DataRow a_Row)
		{
			// Both references are kept for later: the application gives database access and
			// lookups of users, groups and classes, and the table's name is used to resolve column
			// names when the column strings are parsed.
			m_Application = a_Application;
			m_Table = a_Table;
			// Text columns are copied as given; a database NULL becomes an empty string because
			// DBNull.ToString() returns string.Empty, and the parsers read an empty string as no
			// columns.
			m_sColumnOrder = a_Row["ColumnOrder"].ToString();
            m_sColumGroupsOrder = a_Row["ColumnGroupsOrder"].ToString();
			// ColumnSort and ColumnWidth hold name:value entries, while the other column fields
			// hold plain bracketed name lists.
			m_sColumnSort = a_Row["ColumnSort"].ToString();
			m_sColumnWidth = a_Row["ColumnWidth"].ToString();
			m_sColumnGroup = a_Row["ColumnGroup"].ToString();
			m_sColumnInvisible = a_Row["ColumnInvisible"].ToString();
            m_sColumnGroupsInvisible = a_Row["ColumnGroupsInvisible"].ToString();
			// Default is converted straight to bool, so the row must hold a value
			// Convert.ToBoolean accepts, such as a bit or a 0/1 number.
			m_bDefault = Convert.ToBoolean(a_Row["Default"]);
            // A NULL in either panel column reads as false; the type test runs first so
            // Convert.ToBoolean is never handed DBNull.
            m_ShowSearchPanel = a_Row["ShowSearchPanel"].GetType() != typeof(DBNull) && Convert.ToBoolean(a_Row["ShowSearchPanel"]);
            m_ShowGroupPanel = a_Row["ShowGroupPanel"].GetType() != typeof(DBNull) && Convert.ToBoolean(a_Row["ShowGroupPanel"]);
            m_sFilter = a_Row["Filter"].ToString();
			m_sName = a_Row["Name"].ToString();
			// The ID goes through its string form before conversion; it picks the row that every
			// later UpdateField call writes to.
			m_iGridLayoutID = Convert.ToInt32(a_Row["Id"].ToString());
			// CodificaElemento is the class code that the Class property resolves on each read.
			m_sCodificaElemento = a_Row["CodificaElemento"].ToString();
			m_sExpandState = a_Row["ExpandState"].ToString();
            // An empty or NULL PageSize leaves m_iPageSize at 0.
            if (!string.IsNullOrEmpty(a_Row["PageSize"].ToString()))
            {
                m_iPageSize = Convert.ToInt32(a_Row["PageSize"].ToString());
            }
			// An empty UserID or GroupID leaves the field at 0, which the User and Group getters
			// read as no owner or no group.
			if (!a_Row["UserID"].ToString().Equals(string.Empty))
			{	
				m_iUserID = Convert.ToInt32(a_Row["UserID"].ToString());
			}
			if (!a_Row["GroupID"].ToString().Equals(string.Empty))
			{	
				m_iGroupID = Convert.ToInt32(a_Row["GroupID"].ToString());
			}
		}
        #endregion
        #region Fields


        #region Private fields
        /// <summary>
        /// Reference to the MDB Application object
        /// </summary>
        private MDBApplication m_Application;

        /// <summary>
        /// Codice della classe contenente la tabella della gridLayout
        /// </summary>
        private string m_sCodificaElemento = string.Empty;

        /// <summary>
        /// Reference to the MDB Table object
        /// </summary>
        private MDBTable m_Table;

        /// <summary>
        /// Ordinamento delle colonne
        /// </summary>
        private string m_sColumnOrder = string.Empty;

        /// <summary>
        /// Ordinamento gruppi di colonne
        /// </summary>
        private string m_sColumGroupsOrder = string.Empty;

        /// <summary>
        /// Colonne invisibili
        /// </summary>
        private string m_sColumnInvisible = string.Empty;

        /// <summary>
        /// Gruppi di colonne invisibili
        /// </summary>
        private string m_sColumnGroupsInvisible = string.Empty;

        /// <summary>
        /// Ordinamento delle colonne (ascendente o discendente)
        /// </summary>
        private string m_sColumnSort = string.Empty;

        /// <summary>
        /// Dimensione delle colonne
        /// </summary>
        private string m_sColumnWidth = string.Empty;

        /// <summary>
        /// Gruppi delle colonne
        /// </summary>
        private string m_sColumnGroup = string.Empty;

        /// <summary>
        /// Somma delle colonne
        /// </summary>
        private string m_sColumnSummary = string.Empty;

        /// <summary>
        /// Filtro del layout
        /// </summary>
        private string m_sFilter = string.Empty;

        /// <summary>
        /// Id del GridLayout
        /// </summary>
        private int m_iGridLayoutID;

        /// <summary>
        /// Name of the GridLayout
        /// </summary>
        private string m_sName;

        /// <summary>
        /// Id of the User
        /// </summary>
        private int m_iUserID;

        /// <summary>
        /// Id of the User group
        /// </summary>
        private int m_iGroupID;

        /// <summary>
        /// colonne ordinate
        /// </summary>
        private IEnumerable<MDBColumn> m_ColumnsOrder = null;

        /// <summary>
        /// Parsed, cached form of m_sColumGroupsOrder; null until ColumnsGroupsOrder is first read.
        /// </summary>
        private IEnumerable<MDBColumnGroup> m_ColumnGroupsOrder = null;

        /// <summary>
        /// colonne ordinate dall'utente
        /// </summary>
        private List<MDBColumnsSort> m_ColumnsSort = null;
        
        /// <summary>
        /// colonne e relativa larghezza
        /// </summary>
        private List<MDBColumnsWidth> m_ColumnsWidth = null;
        
        /// <summary>
        /// colonne non visibili
        /// </summary>
        private IEnumerable<MDBColumn> m_ColumnsInvisible = null;

        /// <summary>
        /// Parsed, cached form of m_sColumnGroupsInvisible; null until ColumnGroupsInvisible is
        /// first read.
        /// </summary>
        private IEnumerable<MDBColumnGroup> m_ColumnGroupsInvisible = null;

        /// <summary>
        /// colonne raggruppate
        /// </summary>
        private IEnumerable<MDBColumn> m_ColumnsGroup = null;

        /// <summary>
        /// the page size
        /// </summary>
        private int m_iPageSize;

		/// <summary>
		/// the group expand state
		/// </summary>
		private string m_sExpandState;

        /// <summary>
		/// Flag del layout predefinito
		/// </summary>
		private bool m_bDefault;

        /// <summary>
        /// Read from the ShowSearchPanel column; false when that column is NULL.
        /// </summary>
        private bool m_ShowSearchPanel;

        /// <summary>
        /// Read from the ShowGroupPanel column; false when that column is NULL.
        /// </summary>
        private bool m_ShowGroupPanel;
        #endregion
        #endregion
        #region Properties
        /// <summary>
        /// Metodo utilizzato per recuperare o modificare l'id del gridlayout
        /// </summary>
        public int ID
        {
            // Setting ID changes only the in-memory value and does not rewrite the row key, but
            // every later UpdateField call will target the new ID.
            get { return m_iGridLayoutID; }
            set { m_iGridLayoutID = value; }
        }

        /// <summary>
        /// Unlike NomeLayout, which shares m_sName, this setter changes only the in-memory name and
        /// writes nothing to the database.
        /// </summary>
        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        /// <summary>
        /// Metodo utilizzato per recuperare o modificare il flag del gridlayout predefinito dell'applicazione
        /// </summary>
        public bool Default
        {
            get { return m_bDefault; }
            // The order matters: RemoveDefaultLayout first clears the flag on every default layout
            // of the same class and owner, then this row is written. When value is true, only this
            // row keeps Default = 1; when it is false, the clear and the write both leave this row
            // at 0.
            set
            {
                m_bDefault = value;
                RemoveDefaultLayout();
                // The flag is stored as the text "1" or "0", not as a bool.
                UpdateField("Default", (value == true) ? "1" : "0");
            }
        }

        /// <summary>
        /// Metodo utilizzato per recuperare o modificare la visibilità del pannello della ricerca
        /// </summary>
        public bool ShowSearchPanel
        {
            get { return m_ShowSearchPanel; }
            set
            {
                // Memory is updated before the write here, so if UpdateField throws, the object
                // holds the new value while the row keeps the old one.
                m_ShowSearchPanel = value;
                // Unlike Filter or PageSize, this writes even when the value is unchanged.
                UpdateField("ShowSearchPanel", value);
            }
        }

        /// <summary>
        /// Metodo utilizzato per recuperare o modificare la visibilità del pannello ShowGroupPanel
        /// </summary>
        public bool ShowGroupPanel
        {
            get { return m_ShowGroupPanel; }
            set
            {
                m_ShowGroupPanel = value;
                UpdateField("ShowGroupPanel", value);
            }
        }
        /// <summary>
        /// Metodo utilizzato per recuperare o modificare il filtro del gridlayout
        /// </summary>
        public string Filter
        {
            get { return m_sFilter; }
            set
            {
                // Equal values skip the database write; null compares equal only to null.
                if (m_sFilter == value) return;
                m_sFilter = value;
                UpdateField("Filter", value);
            }
        }

        /// <summary>
        /// Metodo utilizzato per recuperare o modificare lo stato di espansione dei gruppi
        /// </summary>
        public string ExpandState
        {
            get { return m_sExpandState; }
            set
            {
                if (m_sExpandState == value) return;
                m_sExpandState = value;
                UpdateField("ExpandState", value);
            }
        }

        /// <summary>
        /// Metodo utilizzato per recuperare o modificare l'utente proprietario del gridlayout ( NULLo se nessuno)
        /// </summary>
        public MDBUser User
        {
            get
            {
                // An ID of 0 means no owning user, so null is returned without a lookup; any other
                // ID is resolved through the application's security users collection.
                if (m_iUserID != 0)
                {
                    return m_Application.Security.Users[m_iUserID];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // value must not be null, since its ID is read before any check; assigning the
                // user who already owns the layout writes nothing.
                if (m_iUserID == value.ID) return;
                m_iUserID = value.ID;
                UpdateField("UserID", value.ID);
            }
        }

        /// <summary>
        /// L'id dell'utente proprietario (NULL se nessun utente)
        /// </summary>
        public int UserID
        {
            get { return m_iUserID; }
            set
            {
                // Writes even when the value is unchanged; 0 marks the layout as having no owner,
                // which the User getter and GetClassDefaultLayout rely on.
                m_iUserID = value;
                UpdateField("UserID", value);
            }
        }

        /// <summary>
        /// Metodo utilizzato per recuperare o modificare il gruppo a cui appartiene il gridlayout ( NULLo se nessuno)
        /// </summary>
        public MDBUserGroup Group
        {
            get
            {
                // As with User, 0 means no group and yields null.
                if (m_iGroupID != 0)
                {
                    return m_Application.Security.UserGroups[m_iGroupID];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // value must not be null; an unchanged group ID writes nothing.
                if (m_iGroupID == value.ID) return;
                m_iGroupID = value.ID;
                UpdateField("GroupID", value.ID);
            }
        }

        /// <summary>
        /// Metodo utilizzato per recuperare o modificare la classe del gridlayout
        /// </summary>
        public MDBClass Class
        {
            get
            {
                // The class is resolved from the stored code on every read and is not cached;
                // Delete and RemoveDefaultLayout reach the database or the code through it.
                return m_Application.GetClass(m_sCodificaElemento);
            }
            set
            {
                // The class is stored by its Code in CodificaElemento; value must not be null.
                if (m_sCodificaElemento == value.Code) return;
                m_sCodificaElemento = value.Code;
                UpdateField("CodificaElemento", value.Code);
            }
        }

        /// <summary>
        /// Metodo utilizzato per recuperare o modificare l'ordine delle colonne
        /// </summary>
        public IEnumerable<MDBColumn> ColumnsOrder
        {
            get
            {
                // Parsed once and cached; the setter clears the cache so the next read reparses.
                if (m_ColumnsOrder == null)
                {
                    // The cast holds because getColumnsFromString returns an MDBColumns for
                    // ParseType.Order, also for an empty string.
                    m_ColumnsOrder = (MDBColumns)this.getColumnsFromString(this.m_sColumnOrder, ParseType.Order);
                }
                return m_ColumnsOrder;
            }
            set
            {
                string _Test_string = "";
                // Builds the stored form from column names: columns Code and Name give
                // "[Code],[Name]," and, after the trailing comma is cut below, "[Code],[Name]".
                foreach (MDBColumn _Column in value)
                {
                    //nome delle colonne delle classi aggregate viene passato in forma Es: DeliveryNote.Delivery_Id
                    _Test_string = _Test_string + "[" + _Column.Name + "],";
                }
                // An empty sequence leaves the string empty, so Substring is never called on a
                // zero-length string.
                if (!_Test_string.Equals(string.Empty))
                {
                    _Test_string = _Test_string.Substring(0, _Test_string.Length - 1);
                }
                // The row is written before the fields change, so a failed write throws out of
                // UpdateField and leaves the in-memory string and cache as they were.
                this.UpdateField("ColumnOrder", _Test_string);
                this.m_sColumnOrder = _Test_string;
                // Clearing the cache and reading the property again reparses the new string
                // against the table. The cache therefore keeps only names the table's columns
                // resolve, as fresh lookups rather than the objects passed in.
                this.m_ColumnsOrder = null;
                this.m_ColumnsOrder = this.ColumnsOrder;
            }
        }

        /// <summary>
        /// Same pattern as ColumnsOrder, but over column groups resolved through the table's
        /// ColumnGroups and stored in the ColumnGroupsOrder column.
        /// </summary>
        public IEnumerable<MDBColumnGroup> ColumnsGroupsOrder
        {
            get
            {
                if (m_ColumnGroupsOrder == null)
                {
                    // getColumnGroupsFromString always returns an MDBColumnGroups, so this cast
                    // holds.
                    m_ColumnGroupsOrder = (MDBColumnGroups)this.getColumnGroupsFromString(this.m_sColumGroupsOrder);
                }
                return m_ColumnGroupsOrder;
            }
            set
            {
                // Group names are bracketed and comma-separated just like column names.
                string _Test_string = "";
                foreach (MDBColumnGroup _ColusmnGroup in value)
                {
                    //nome delle colonne delle classi aggregate viene passato in forma Es: DeliveryNote.Delivery_Id
                    _Test_string = _Test_string + "[" + _ColusmnGroup.Name + "],";
                }
                if (!_Test_string.Equals(string.Empty))
                {
                    _Test_string = _Test_string.Substring(0, _Test_string.Length - 1);
                }
                // Persist first, then replace the string and force a reparse, as in ColumnsOrder.
                this.UpdateField("ColumnGroupsOrder", _Test_string);
                this.m_sColumGroupsOrder = _Test_string;
                this.m_ColumnGroupsOrder = null;
                this.m_ColumnGroupsOrder = this.ColumnsGroupsOrder;
            }
        }

        /// <summary>
        /// Metodo utilizzato per recuperare o modificare l'ordine delle colonne
        /// </summary>
        public List<MDBColumnsSort> ColumnsSort
        {
            get
            {
                if (m_ColumnsSort == null)
                {
                    // The cast holds because ParseType.Sort yields a List<MDBColumnsSort>, also
                    // when the string is empty.
                    m_ColumnsSort = (List<MDBColumnsSort>)this.getColumnsFromString(this.m_sColumnSort, ParseType.Sort);
                }
                return m_ColumnsSort;
            }
            set
            {
                string _Test_string = "";
                // Each entry is written as name and SortType joined by a colon, e.g.
                // "[Company_Code]:ASC,[Code]:DESC", which the Sort parser splits back on ':'.
                foreach (MDBColumnsSort _Column in value)
                {
                    //nome delle colonne delle classi aggregate viene passato in forma Es: DeliveryNote.Delivery_Id
                    _Test_string = _Test_string + "[" + _Column.MDBColumn.Name + "]:" + _Column.SortType.ToString() + ",";
                }
                if (!_Test_string.Equals(string.Empty))
                {
                    _Test_string = _Test_string.Substring(0, _Test_string.Length - 1);
                }
                // Written before the local string is replaced; the reparse then rebuilds the list
                // from the stored text.
                this.UpdateField("ColumnSort", _Test_string);
                this.m_sColumnSort = _Test_string;
                this.m_ColumnsSort = null;
                this.m_ColumnsSort = this.ColumnsSort;
            }
        }
        /// <summary>
        /// Metodo utilizzato per recuperare o modificare l'ordine delle colonne e la relativa larghezza
        /// </summary>
        public List<MDBColumnsWidth> ColumnsWidth
        {
            get
            {
            if (m_ColumnsWidth == null)
                {
                    // ParseType.Width yields a List<MDBColumnsWidth>, which is empty for an empty
                    // string.
                    m_ColumnsWidth = (List<MDBColumnsWidth>)this.getColumnsFromString(this.m_sColumnWidth, ParseType.Width);
                }
                return m_ColumnsWidth;
            }
            set
            {
                string _Test_string = "";
                // Each entry is the name, a colon and the width text, e.g. "[Id_Elemento]:30".
                foreach (MDBColumnsWidth _Column in value)
                {
                    //nome delle colonne delle classi aggregate viene passato in forma Es: DeliveryNote.Delivery_Id
                    _Test_string = _Test_string + "[" + _Column.MDBColumn.Name + "]:" + _Column.ColumnWidth.ToString() + ",";
                }
                if (!_Test_string.Equals(string.Empty))
                {
                    _Test_string = _Test_string.Substring(0, _Test_string.Length - 1);
                }
                // Persist, store and reparse in the same order as the other column setters.
                this.UpdateField("ColumnWidth", _Test_string);
                this.m_sColumnWidth = _Test_string;
                this.m_ColumnsWidth = null;
                this.m_ColumnsWidth = this.ColumnsWidth;
            }
        }
        /// <summary>
        /// Metodo utilizzato per recuperare o modificare i raggruppamenti delle colonne
        /// </summary>
        public IEnumerable<MDBColumn> ColumnsGroup
        {
            get
            {
                if (m_ColumnsGroup == null)
                {
                    // ParseType.Group shares plain name-list parsing with Order and Invisible.
                    m_ColumnsGroup = (MDBColumns)this.getColumnsFromString(this.m_sColumnGroup, ParseType.Group);
                }
                return m_ColumnsGroup;
            }
            set
            {
                string _Test_string = "";
                // Grouping is stored as a plain name list, e.g. "[Company_Code],[Code]"; the
                // sequence order is kept in the text.
                foreach (MDBColumn _Column in value)
                {
                    //nome delle colonne delle classi aggregate viene passato in forma Es: DeliveryNote.Delivery_Id
                    _Test_string = _Test_string + "[" + _Column.Name + "],";
                }
                if (!_Test_string.Equals(string.Empty))
                {
                    _Test_string = _Test_string.Substring(0, _Test_string.Length - 1);
                }
                this.UpdateField("ColumnGroup", _Test_string);
                this.m_sColumnGroup = _Test_string;
                this.m_ColumnsGroup = null;
                this.m_ColumnsGroup = this.ColumnsGroup;
            }
        }

        /// <summary>
        /// Metodo utilizzato per recuperare o modificare le colonne non visibili
        /// </summary>
        public IEnumerable<MDBColumn> ColumnsInvisible
        {
            get
            {
                if (m_ColumnsInvisible == null)
                {
                    // ParseType.Invisible is parsed as a plain name list.
                    m_ColumnsInvisible = (MDBColumns)this.getColumnsFromString(this.m_sColumnInvisible, ParseType.Invisible);
                }
                return m_ColumnsInvisible;
            }
            set
            {
                string _Test_string = "";
                // Null entries are skipped here, unlike in ColumnsOrder or ColumnsGroup, so a
                // sequence containing nulls still produces a well-formed list.
                foreach (MDBColumn _Column in value)
                {
                    //nome delle colonne delle classi aggregate viene passato in forma Es: DeliveryNote.Delivery_Id
                    if (_Column != null)
                    {
                        _Test_string = _Test_string + "[" + _Column.Name + "],";
                    }
                }
                if (!_Test_string.Equals(string.Empty))
                {
                    _Test_string = _Test_string.Substring(0, _Test_string.Length - 1);
                }
                // An empty or all-null sequence stores an empty string, which reads back as no
                // hidden columns.
                this.UpdateField("ColumnInvisible", _Test_string);
                this.m_sColumnInvisible = _Test_string;
                this.m_ColumnsInvisible = null;
                this.m_ColumnsInvisible = this.ColumnsInvisible;
            }
        }

        /// <summary>
        /// Metodo utilizzato per recuperare o modificare i gruppi di colonne non visibili
        /// </summary>
        public IEnumerable<MDBColumnGroup> ColumnGroupsInvisible
        {
            get
            {
                if (m_ColumnGroupsInvisible == null)
                {
                    // Hidden groups are resolved by name against the table's ColumnGroups, and
                    // unknown names drop out.
                    m_ColumnGroupsInvisible = (MDBColumnGroups)this.getColumnGroupsFromString(this.m_sColumnGroupsInvisible);
                }
                return m_ColumnGroupsInvisible;
            }
            set
            {
                string _Test_string = "";
                // Null groups are skipped, so only named groups reach the stored text.
                foreach (MDBColumnGroup _ColumnGroup in value)
                {
                    //nome delle colonne delle classi aggregate viene passato in forma Es: DeliveryNote.Delivery_Id
                    if (_ColumnGroup != null)
                    {
                        _Test_string = _Test_string + "[" + _ColumnGroup.Name + "],";
                    }
                }
                if (!_Test_string.Equals(string.Empty))
                {
                    _Test_string = _Test_string.Substring(0, _Test_string.Length - 1);
                }
                // Persist first, then refresh the string and cache.
                this.UpdateField("ColumnGroupsInvisible", _Test_string);
                this.m_sColumnGroupsInvisible = _Test_string;
                this.m_ColumnGroupsInvisible = null;
                this.m_ColumnGroupsInvisible = this.ColumnGroupsInvisible;
            }
        }
        /// <summary>
        /// Metodo utilizzato per recuperare o modificare la page size
        /// </summary>
        public int PageSize
        {
            get
            {
                return m_iPageSize;
            }
            set
            {
                // An unchanged size writes nothing; 0 is also what an empty PageSize column reads
                // back as.
                if (m_iPageSize == value) return;
                m_iPageSize = value;
                UpdateField("PageSize", value);
            }
        }

        /// <summary>
        /// Metodo utilizzato per recuperare o modificare il nome del grid layout
        /// </summary>
        public string NomeLayout
        {
            get
            {
                return m_sName;
            }
            // Writes the Name column on every assignment, while the Name property, which uses the
            // same field, stays in memory only.
            set
            {
                m_sName = value;
                UpdateField("Name", value);
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Metodo per ricostruire un generico Object passato sotto forma di stringa
        /// </summary>
        /// <param name="a_StringToParse"> Stringa nella forma: [CollumName1],[CollumName2],[Collumn3]</param>
        /// <returns>Restituisce una lista di MDBColumn </returns>
        /// //Esempi di Parsing:
        /// Ordinamento delle colonne:
        ///     [CollumName1],[CollumName2],[Collumn3]
        /// Gruppi delle colonne:
        ///     [CollumName1],[CollumName2],[Collumn3]
        /// Colonne non visilbili
        ///     [Id_Elemento]
        /// Ordinamento delle colonne (ascendente o discendente)
        ///     [Company_Code]:ASC,[CollumName2]:DESC
        /// Dimensioni delle colonne:
        ///     [Company_Code]:33.2,[Id_Elemento]:30.4,[DescrizioneElemento_1]:80.4
        private object getColumnsFromString(string a_StringToParse, ParseType a_ParseType)
        {
            ///se Stringa vuota, viene restituito un oggetto vuoto.
            if (a_StringToParse.Equals(string.Empty))
            {
                // An empty string returns a fresh empty collection of the type each getter casts
                // to, so those casts never receive null.
                switch (a_ParseType)
                {
                    case ParseType.Order:
                        return new MDBColumns();
                    case ParseType.Sort:
                        return new List<MDBColumnsSort>();
                    case ParseType.Width:
                        return new List<MDBColumnsWidth>();
                    case ParseType.Invisible:
                        return new MDBColumns();
                    case ParseType.Group:
                        return new MDBColumns();
                }
            }
            ///Split della stringa utilizzando come delimitatore i caratteri '[', ']' e ','
            string[] _StringArray = a_StringToParse.Replace("[", "").Replace("]", "").Split(new char[] { ',' });
            // All three result containers are created up front; the switch fills and returns only
            // the one matching a_ParseType.
            MDBColumns _MDBColumns = new MDBColumns();
            List<MDBColumnsSort> _MDBColumnsSort = new List<MDBColumnsSort>();
            List<MDBColumnsWidth> _MDBColumnsWidth = new List<MDBColumnsWidth>();
            switch (a_ParseType)
            {
                //colonne ordinate o colonne in stato invisibile
                case ParseType.Order:
                case ParseType.Invisible:
                case ParseType.Group:
                    // Each name is looked up in the columns of the table fetched by name from the
                    // application. Names it does not resolve are skipped, so a renamed or dropped
                    // column quietly leaves the layout.
                    foreach (string _Name in _StringArray)
                    {
                        if (m_Application.GetTable(m_Table.Name, false).GetColumns()[_Name] != null)
                            _MDBColumns.Add(m_Application.GetTable(m_Table.Name, false).GetColumns()[_Name]);
                    }
                    return _MDBColumns;
                //colonne ordinate dall'utente
                case ParseType.Sort:
                    int i = 0;
                    // After the brackets are stripped, each entry has the form name:direction;
                    // "Company_Code:ASC" splits into "Company_Code" and "ASC".
                    foreach (string _Name in _StringArray)
                    {
                        ///Nome utilizzato per effettuare il split e ricavare il nome della colonna e la relativa ordinazione
                        string[] _SortToParse = _Name.Split(new char[] { ':' });
                        // Index 1 is read unconditionally once the name resolves, so every
                        // resolved sort entry must include a colon and a direction.
                        if (m_Application.GetTable(m_Table.Name, false).GetColumns()[_SortToParse[0]] != null)
                        {
                            MDBColumnsSort _Sort = new MDBColumnsSort();
                            _Sort.MDBColumn = m_Application.GetTable(m_Table.Name, false).GetColumns()[_SortToParse[0]];
                            // The comparison is case-insensitive, so "asc" or "Asc" give ASC; any
                            // other text, not only DESC, gives SortType.DESC.
                            if (_SortToParse[1].ToUpper().Equals("ASC"))
                            {
                                _Sort.SortType = SortType.ASC;
                            }
                            else
                            {
                                _Sort.SortType = SortType.DESC;
                            }
                            _MDBColumnsSort.Add(_Sort);
                            i++;
                        }
                    }
                    return _MDBColumnsSort;
                //colonne ordinate dall'utente e dimensione            
                case ParseType.Width:
                    i = 0;
                    // Width entries split the same way: "Company_Code:33.2" gives "Company_Code"
                    // and "33.2".
                    foreach (string _Name in _StringArray)
                    {
                        ///Nome utilizzato per effettuare il split e ricavare il nome della colonna e la relativa dimensione
                        string[] _SortToParse = _Name.Split(new char[] { ':' });
                        if (m_Application.GetTable(m_Table.Name, false).GetColumns()[_SortToParse[0]] != null)
                        {
                            MDBColumnsWidth _Width = new MDBColumnsWidth();
                            _Width.MDBColumn = m_Application.GetTable(m_Table.Name, false).GetColumns()[_SortToParse[0]];
                            // The width is parsed with the invariant culture, so a '.' decimal
                            // works under any locale. The cast then truncates toward zero: 33.2
                            // becomes 33 and 80.9 becomes 80.
                            _Width.ColumnWidth = (int)Convert.ToDouble(_SortToParse[1], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            _MDBColumnsWidth.Add(_Width);
                            i++;
                        }
                    }
                    return _MDBColumnsWidth;
            }
            // Reached only for a ParseType that none of the cases handle; the getters' casts then
            // yield null.
            return null;
        }

        private object getColumnGroupsFromString(string a_StringToParse)
        {
            // The collection is built with the application before the empty check, so even an
            // empty string returns a usable empty MDBColumnGroups.
            MDBColumnGroups _MDBColumnGroups = new MDBColumnGroups( m_Application);
            ///se Stringa vuota, viene restituito un oggetto vuoto.
            if (a_StringToParse.Equals(string.Empty))
            {
                return _MDBColumnGroups;
            }
            ///Split della stringa utilizzando come delimitatore i caratteri '[', ']' e ','
            string[] _StringArray = a_StringToParse.Replace("[", "").Replace("]", "").Split(new char[] { ',' });
           
            foreach (string _Name in _StringArray)
            {
                // Group names that the table's ColumnGroups does not resolve are dropped, as with
                // columns.
                if (m_Application.GetTable(m_Table.Name, false).ColumnGroups[_Name] != null)
                    _MDBColumnGroups.Add(m_Application.GetTable(m_Table.Name, false).ColumnGroups[_Name]);
            }
            return _MDBColumnGroups;
        }

        private void RemoveDefaultLayout()
        {
            // Clears Default on every default layout of this class with the same UserID, this one
            // included. Single quotes in the class code are doubled so the literal stays valid.
            // For a layout with m_iUserID 0, this resets the shared defaults of the class.
            string _Test_SQL = string.Format("UPDATE [$$GridLayouts] SET [Default] = 0 WHERE CodificaElemento = '{0}' AND [Default] = 1 AND UserID = {1}", (this.Class.Code ?? string.Empty).Replace("'", "''"), this.m_iUserID);
            // The statement runs through ExecuteScalar, and its result is not used.
            m_Application.DbProvider.ExecuteScalar(_Test_SQL);
        }

        private void UpdateField(string a_sField, object a_Value)
        {
            try
            {
                DbBaseProvider _DbProvider = m_Application.DbProvider;
                // The WHERE clause targets only this layout's row, e.g. ID=42 for layout 42, with
                // name and value formatted by the provider for its database.
                string _sWhere = string.Format("{0}={1}",
                _DbProvider.ValidateName("ID"),
                _DbProvider.ValidateValue(this.m_iGridLayoutID));
                // Only the single column a_sField is written, and a_Value is passed through as
                // given, so callers choose the stored form, such as "1"/"0" for Default.
                _DbProvider.UpdateField("$$GridLayouts", a_sField, a_Value, _sWhere);
            }
            catch (MDBException MDBError)
            {
                // Both handlers wrap the error in an MDBException that names the field and keeps
                // the original as the inner exception.
                throw new MDBException((object)this, "field [" + a_sField + "] updating error.", MDBError);
            }
            catch (Exception ex)
            {
                throw new MDBException((object)this, "field [" + a_sField + "] updating error.", ex);
            }
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Inserts a blank layout row for a_Class and returns its new ID. If an MDBException
        /// occurs, the transaction is rolled back and the error rethrown wrapped.
        /// </summary>
        public static int CreateGridLayout(MDBApplication a_Application, MDBClass a_Class, bool a_Default)
        {
            string _sQuery = null;
            int _iId = -1;
            try
            {
                a_Application.DbProvider.BeginTransaction();
                MDBMap _Map = new MDBMap();
                _Map.Add("Name", "");
                // a_Default chooses between a layout with an empty UserID, meant for all users,
                // and one owned by the current user; it also decides the Default column further
                // down.
                if (a_Default)
                    _Map.Add("UserID", ""); // Layout a cui hanno accesso tutti gli utenti a tutti i gruppi (default) in questo caso il campo UserID = 0
                else
                    _Map.Add("UserID", a_Application.CurrentUser.ID);  // Layout a cui ha accesso solo utente collegato
                _Map.Add("GroupID", 0);
                _Map.Add("CodificaElemento", a_Class.Code);
                // Every column list starts empty, which the parsers read back as no settings.
                _Map.Add("ColumnOrder", "");
                _Map.Add("ColumnGroupsOrder", "");
                _Map.Add("ColumnInvisible", "");
                _Map.Add("ColumnGroupsInvisible", "");
                _Map.Add("ColumnSort", "");
                _Map.Add("ColumnWidth", "");
                _Map.Add("ColumnGroup", "");
                _Map.Add("ColumnSummary", "");
                _Map.Add("PageSize", "");
                _Map.Add("Filter", "");
                if (a_Default)
                    _Map.Add("Default", 1);
                else
                    _Map.Add("Default", 0);
                _Map.Add("ExpandState", "");
                a_Application.DbProvider.ExecuteInsert("$$GridLayouts", _Map);
                // The new ID is taken as the largest Id in the table, read inside the same
                // transaction as the insert.
                _sQuery = string.Format("select max({0}) from {1}", a_Application.DbProvider.ValidateName("Id"), a_Application.DbProvider.ValidateName("$$GridLayouts"));
                _iId = Convert.ToInt32(a_Application.DbProvider.ExecuteScalar(_sQuery));
                a_Application.DbProvider.CommitTransaction();
            }
            catch (MDBException MDBError)
            {
                // This MDBException handler undoes the insert before rethrowing the wrapped error.
                a_Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBGridLayout]: can't create new Layout", MDBError);
            }
            return _iId;
        }

        /// <summary>
        /// Creazione del gridlayout default di ogni classe
        /// </summary>
        /// <param name="a_Class">Classe cui associare il layout</param>
        /// <returns>ID del layout creato</returns>
        public static int CreateClassDefaultGridLayout(MDBClass a_Class)
        {
            // Inserts the class's shared layout, named "predefinito", with UserID "0" and Default
            // 0. The row is read back and wrapped in an MDBGridLayout without a table, which is
            // then added to a_Class.GridLayouts, all in one transaction.
            string _sQuery = null;
            int _iId = -1;
            MDBGridLayout _GridLayout = new MDBGridLayout();
            try
            {
                a_Class.Application.DbProvider.BeginTransaction();
                MDBMap _Map = new MDBMap();
                _Map.Add("Name", "predefinito");
                _Map.Add("UserID", "0"); // Layout a cui hanno accesso tutti gli utenti a tutti i gruppi (default) in questo caso il campo UserID = 0
                _Map.Add("GroupID", 0);
                _Map.Add("CodificaElemento", a_Class.Code);
                _Map.Add("ColumnOrder", "");
                _Map.Add("ColumnGroupsOrder", "");
                _Map.Add("ColumnInvisible", "");
                _Map.Add("ColumnGroupsInvisible", "");
                _Map.Add("ColumnSort", "");
                _Map.Add("ColumnWidth", "");
                _Map.Add("ColumnGroup", "");
                _Map.Add("ColumnSummary", "");
                _Map.Add("PageSize", "");
                _Map.Add("Filter", "");
                _Map.Add("Default", 0); // Layout di default di ogni classe
                _Map.Add("ExpandState", "");
                a_Class.Application.DbProvider.ExecuteInsert("$$GridLayouts", _Map);
                _sQuery = string.Format("select max({0}) from {1}", a_Class.Application.DbProvider.ValidateName("Id"), a_Class.Application.DbProvider.ValidateName("$$GridLayouts"));
                _iId = Convert.ToInt32(a_Class.Application.DbProvider.ExecuteScalar(_sQuery));
                // The new row is read back by ID so the object is built from what the database
                // stored.
                _sQuery = string.Format("SELECT * FROM {0} WHERE ID = {1}", a_Class.Application.DbProvider.ValidateName("$$GridLayouts"), _iId);
                // No table is passed, so m_Table stays null for this object.
                _GridLayout = new MDBGridLayout(a_Class.Application, null, a_Class.Application.DbProvider.GetTableData(_sQuery).Rows[0]);
                // The layout joins the class's in-memory collection inside the transaction, once
                // its row is known to exist.
                a_Class.GridLayouts.Add(_GridLayout);
                a_Class.Application.DbProvider.CommitTransaction();
            }
            catch (MDBException MDBError)
            {
                // Unlike CreateGridLayout, this method also rolls back on any other exception and
                // rewraps it.
                a_Class.Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBGridLayout]: can't create new Layout", MDBError);
            }
            catch (Exception ex)
            {
                a_Class.Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBGridLayout]: can't create new Layout", ex);
            }
            return _iId;
        }
        #endregion

        #region Class MDBGridLayout

        

        /// <summary>
        /// Delete the Layout
        /// </summary>
        public void Delete()
        {
            // Both deletes run in one command string inside one transaction, removing the layout
            // row and all its shares in $$GridLayoutsCondivisi. The object is not removed from any
            // MDBGridLayouts; callers do that with Remove or RemoveAt.
            StringBuilder _SQL = new StringBuilder();
            try
            {
                // Database access goes through the Class property, so the stored class code must
                // resolve to a class.
                this.Class.Application.DbProvider.BeginTransaction();
                _SQL.AppendFormat("DELETE FROM [$$GridLayouts] WHERE Id = {0} ", this.ID);
                _SQL.AppendFormat("DELETE FROM [$$GridLayoutsCondivisi] WHERE ID_Layout = {0} ", this.ID);
                this.Class.Application.DbProvider.ExecuteCommand(_SQL.ToString());
                this.Class.Application.DbProvider.CommitTransaction();
            }
            catch (MDBException MDBError)
            {
                this.Class.Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBGridLayout]: can't delete Layout", MDBError);
            }
            catch (Exception ex)
            {
                this.Class.Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBGridLayout]: can't delete Layout", ex);
            }
        }

        /// <summary>
        /// Metodo che restituisce la lista degli utenti cui viene condiviso il gridlayout
        /// </summary>
        /// <returns> Lista di utenti </returns>
        public List<MDBUser> GetSharedUsers()
        {
            // Reads every share row of this layout and maps each UserID to a user from the full
            // user list.
            List<MDBUser> Users = new List<MDBUser>();
            StringBuilder _SQL = new StringBuilder();
            ///Selezione dei campi dalla tabella che contiene le condivisioni in cui ID_Layout = al layout in questione
            _SQL.AppendFormat("SELECT * FROM [$$GridLayoutsCondivisi] WHERE ID_Layout = {0} ", this.ID);
            foreach (DataRow _ActualRow in this.m_Application.DbProvider.GetTableData(_SQL.ToString()).Rows)
            {
                ///Aggiunta alla lista degli utenti del MDBUser corrispondente all'ID_Layout scandito in quel momento
                Users.Add(this.m_Application.Security.GetAllUsers().GetItemById(Convert.ToInt16(_ActualRow["UserID"].ToString())));
            }
            return Users;
        }

        public void SetSharedUsers(List<MDBUser> p_users)
        {
            // Replaces the sharing list: every existing share row of this layout is deleted first,
            // then one row is inserted per user in p_users. An empty list leaves the layout shared
            // with nobody, and a user listed twice is inserted twice.
            MDBMap _Map = new MDBMap();
            //rimuove ogni condivisione del layout
            _Map.Add("ID_Layout", this.ID);
            this.m_Application.DbProvider.Delete("$$GridLayoutsCondivisi", _Map);
            foreach (MDBUser _User in p_users)
            {
                //inserisce la nuova lista di condivisioni per il layout
                _Map = new MDBMap();
                _Map.Add("ID_Layout", this.ID);
                _Map.Add("UserID", _User.ID);
                this.m_Application.DbProvider.ExecuteInsert("$$GridLayoutsCondivisi", _Map);
            }
        }
        #endregion
    }

    /// <remarks>
    /// MDBGridLayouts
    /// </remarks>
    public class MDBGridLayouts : IEnumerable<MDBGridLayout>
    {
		#region Public methods
		//--------------------------------------------------
		/// <summary>
		/// MDBGridLayouts constructor
		/// </summary>
		/// <param name="a_Application">Utilizzata per caricare gridlayouts da database</param> 
		internal MDBGridLayouts( MDBApplication a_Application, MDBClass a_Class )
		{
            // Loads the layouts of a_Class that the current user may see.
            StringBuilder _sSQL = new StringBuilder();
			string _sql = string.Empty;
			DataTable _tableData = new DataTable();
			m_GridLayouts = new List<MDBGridLayout>();
            // On PostgreSql the method returns before any query, leaving an empty but usable list.
            if (a_Application.DbProvider.DbProvider == EDbProvider.PostgreSql)
                return;
            // The current user's group IDs are joined with commas as formatted by ValidateValue,
            // e.g. groups 3 and 7 give "3,7". With no groups the list becomes NULL, so IN (NULL)
            // stays valid SQL and matches no rows.
            foreach (MDBUserGroup _UserGroup in a_Application.CurrentUser.GetGroups())
            {
                _sql = _sql + a_Application.DbProvider.ValidateValue(_UserGroup.ID) + ",";
            }
            _sql = _sql.Length > 0 ? _sql.Substring(0, _sql.Length - 1) : "NULL";
            _sSQL.AppendLine("SELECT* FROM [$$GridLayouts] ");
            _sSQL.AppendLine("LEFT JOIN [$$GridLayoutsCondivisi] ON [$$GridLayoutsCondivisi].ID_Layout = [$$GridLayouts].Id ");
            _sSQL.AppendLine("WHERE");
            // Keeps rows of this class that meet one of four conditions: owned by the current
            // user; no owner and a group the user belongs to; neither owner nor group; or shared
            // with the user through a share row. The numbers beside the arguments are their
            // placeholder indexes.
            _sSQL.AppendFormat("({0}.{2}={5}) AND (({0}.{3} = {6}) OR (({0}.{3} = 0) AND ({4} IN ({7}))) OR (({0}.{3} = 0) AND ({4} = 0)) OR ({1}.{3} = {6})) ",
               a_Application.DbProvider.ValidateName("$$GridLayouts"),   // 0
               a_Application.DbProvider.ValidateName("$$GridLayoutsCondivisi"), //1
               a_Application.DbProvider.ValidateName("CodificaElemento"),  //2
               a_Application.DbProvider.ValidateName("UserID"),   //3
               a_Application.DbProvider.ValidateName("GroupID"),  //4
               a_Application.DbProvider.ValidateValue(a_Class.Code),   //5
               a_Application.DbProvider.ValidateValue(a_Application.CurrentUser.ID),   //6
               _sql  //7
               );
            // The LEFT JOIN returns one row per share, so a layout can come back more than once;
            // FindByID keeps only the first copy of each ID.
            foreach (DataRow row in a_Application.DbProvider.GetTableData(_sSQL.ToString()).Rows)
			{
                // Each layout gets the class's table so its column strings can be resolved later.
                MDBGridLayout _Layout = new MDBGridLayout(a_Application, a_Class.Table, row);
                if (FindByID(_Layout.ID) == null)
                    m_GridLayouts.Add(_Layout);
			}
        }


        #endregion

        #region Public properties
        //-------------------------------------------------------------------
        /// <summary>
        /// Get an IEnumerator
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
        {
            return m_GridLayouts.GetEnumerator();
        }
        //-------------------------------------------------------------------
        /// <summary>
        /// Get an IEnumerator
        /// </summary>
        IEnumerator<MDBGridLayout> IEnumerable<MDBGridLayout>.GetEnumerator ()
        {
            // List<T>.Enumerator is a struct implementing IEnumerator<T>, so the cast boxes it and
            // succeeds.
            return (IEnumerator<MDBGridLayout>)m_GridLayouts.GetEnumerator();
        }
        //-------------------------------------------------------------------
        /// <summary>
        /// Get a MDBGridLayout by index
        /// </summary>
        public MDBGridLayout this[int a_nIndex]
        {
            get
            {
                // An out-of-range index is rethrown as an MDBException without the original
                // exception.
                try
                {
                    return (MDBGridLayout)m_GridLayouts[a_nIndex];
                }
                catch (ArgumentOutOfRangeException)
                {
                    throw new MDBException("Index was out of range");
                }
            }
        }
        //-------------------------------------------------------------------
        /// <summary>
        /// Get a MDBGridLayout by name
        /// </summary>
        public MDBGridLayout this[string a_sLayoutName]
        {
            get
            {
                // Linear search with a case-insensitive name comparison; the first match wins, and
                // null means no layout has that name.
                for (int n = 0; n < m_GridLayouts.Count; n++)
                {
                    if (string.Compare(((MDBGridLayout)m_GridLayouts[n]).Name, a_sLayoutName, true) == 0)
                    {
                        return ((MDBGridLayout)m_GridLayouts[n]);
                    }
                }
                return null;
            }
        }
        //-------------------------------------------------------------------
        /// <summary>
        /// Add a MDBGridLayout to the collection
        /// </summary>
        public void Add(MDBGridLayout a_Layout)
        {
            // Adds with no check for an existing ID or name, unlike the constructor, which filters
            // by FindByID.
            m_GridLayouts.Add(a_Layout);
        }
        //-------------------------------------------------------------------
        /// <summary>
        /// Delete a MDBGridLayout
        /// </summary>
        public void Remove(string a_sLayoutName)
        {
            try
            {
                // For an unknown name the indexer returns null, and List.Remove(null) just returns
                // false, so nothing is removed and no error is raised.
                m_GridLayouts.Remove(this[a_sLayoutName]);
            }
            catch (Exception e)
            {
                // Any failure is rethrown with the original exception appended to the message
                // text.
                throw new MDBException("Deleting error for Layout [" + a_sLayoutName + "]" + e);
            }
        }
        //-------------------------------------------------------------------
        /// <summary>
        /// Delete a MDBGridLayout
        /// </summary>
        public void RemoveAt(int a_nIndex)
        {
            try
            {
                // An out-of-range index is ignored, so a bad index removes nothing and raises
                // nothing.
                m_GridLayouts.RemoveAt(a_nIndex);
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }
        //--------------------------------------------------
        /// <summary>
        /// Return collection count
        /// </summary>
        public int Count
        {
            get { return m_GridLayouts.Count; }
        }
        //-------------------------------------------------------------------
        /// <summary>
        /// Find a MDBGridLayout by ID
        /// </summary>
		public MDBGridLayout FindByID(int a_nID)
		{
			// Linear scan by ID; the constructor uses it to drop duplicate rows from the join.
			for (int n=0; n<m_GridLayouts.Count; n++)
			{
				MDBGridLayout layout = (MDBGridLayout) m_GridLayouts[n];
				if (layout.ID == a_nID)
				{
					return layout;
				}
			}
			return null;
		}
		public MDBGridLayout GetClassDefaultLayout()
		{
			// Returns the first layout with UserID 0, meaning no owning user, in load order; null
			// when every layout has an owner.
			for (int n=0; n<m_GridLayouts.Count; n++)
			{
				MDBGridLayout layout = (MDBGridLayout) m_GridLayouts [n];
				if (layout.UserID == 0)
				{
					return layout;
				}
			}
			return null;
		}
		
        #endregion
		#region Private top fields
		//--------------------------------------------------
		//Collection Member(s)
		private List<MDBGridLayout> m_GridLayouts;
		#endregion
	}

    /// <summary>
    /// Gestisce i layout di gruppo e il default di gruppo
    /// </summary>
    public class MDBGroupLayout
    {
        #region Fields

        #region Private fields
        /// <summary>
        /// Reference to the MDB Application object
        /// </summary>
        private MDBApplication m_Application;
        /// <summary>
        /// These fields mirror the columns of a $$GroupLayouts row, with the layout itself kept as
        /// a single string in m_sLayout.
        /// </summary>
        private string m_sClassCode = string.Empty;
        private string m_sGroupName = string.Empty;
        private int m_iGroupLayoutID ;
        private int m_iUserID;
        private int m_iGroupID;
        private string m_sLayout = string.Empty;
        /// <summary>
        /// The Def value given to the creating constructor, stored in the Def column of the new
        /// row.
        /// </summary>
        private int m_Default;
        #endregion

        /// <summary>
        /// ID, UserID, GroupID, ClassCode and GroupName are read-only once constructed; only Layout
        /// can change.
        /// </summary>
        public int ID
        {
            get { return m_iGroupLayoutID; }
           
        }

        public int UserID
        {
            get { return m_iUserID; }
            
        }

        public int GroupID
        {
            get { return m_iGroupID; }
            
        }

        public string ClassCode
        {
            get { return m_sClassCode; }
           
        }

        public string GroupName
        {
            get { return m_sGroupName; }
            
        }

        public string Layout
        {
            get { return m_sLayout; }
            // Every assignment writes the Layout column of the row with m_iGroupLayoutID.
            set
            {
                m_sLayout = value;
                UpdateField("Layout", value);
            }
        }

        #endregion
        #region Construction
        /// <summary>
        /// Leaves every field at its default, including a null m_Application, so UpdateField has no
        /// provider to write through.
        /// </summary>
        public MDBGroupLayout()
        {
        }

        /// <summary>
        /// Builds the object from a loaded row, with an empty UserID or GroupID left at 0. The
        /// application is stored last and is what UpdateField uses.
        /// </summary>
        public MDBGroupLayout(EVTAFENTableRow a_Row, MDBApplication a_Application )
        {
                m_sClassCode=a_Row["ClassCode"].ToString();
				m_sGroupName=a_Row["GroupName"].ToString();
                m_sLayout = a_Row["Layout"].ToString();
                m_iGroupLayoutID = Convert.ToInt32(a_Row["Id"].ToString());
                if (!a_Row["UserID"].ToString().Equals(string.Empty))
                {
                    m_iUserID = Convert.ToInt32(a_Row["UserID"].ToString());
                }
                if (!a_Row["GroupID"].ToString().Equals(string.Empty))
                {
                    m_iGroupID = Convert.ToInt32(a_Row["GroupID"].ToString());
                }
                m_Application = a_Application;
        }

        /// <summary>
        /// Usato quando creo layout di gruppo
        /// </summary>
        public MDBGroupLayout(string ClassCode, string GroupName, int UserID, int GroupID, string Layout, int Def, MDBApplication a_Application)
        {
            // Creates the row in $$GroupLayouts before returning; the object only comes into being
            // if CreateOnDB finds no row for the same class, user, group and group name.
            m_Application = a_Application;
                m_iUserID = UserID;
                m_iGroupID = GroupID;
                m_sClassCode = ClassCode;
                m_sGroupName = GroupName;
                m_sLayout = Layout;
                m_Default = Def;                
                m_iGroupLayoutID = CreateOnDB(UserID, GroupID, ClassCode, GroupName, Layout, Def);
                // -1 from CreateOnDB means a matching row already exists, so construction throws
                // an MDBException instead of yielding an object with no row.
                if (m_iGroupLayoutID == -1) 
                {
                    throw new MDBException("Impossibile creare il layout del gruppo, esiste già per quella classe, utente, gruppo, gruppo di colonne");
                }
        }

        private int CreateOnDB(int UserID, int GroupID, string ClassCode, string GroupName, string Layout, int Def)
        {
            int RetVal = -1;
            // Loads only rows matching the four key values through the table's data provider.
            // Quotes in the class code and group name are doubled so the filter literals stay
            // intact.
            MDBTableDataProvider _DataProvider = m_Application.GetTable("$$GroupLayouts" , false ).DataProvider;
            _DataProvider.Filter = string.Format(" ClassCode='{0}' AND USERID = {1} AND GROUPID ={2} and GroupName='{3}'", (ClassCode ?? string.Empty).Replace("'", "''"), UserID, GroupID, (GroupName ?? string.Empty).Replace("'", "''"));
            _DataProvider.Load();
            // An existing row returns -1 without inserting, which the constructor turns into an
            // exception.
            if (_DataProvider.Rows.Count > 0) return RetVal;
            MDBTableRow _Row = _DataProvider.NewRow();
            _Row["ClassCode"] = ClassCode;
            _Row["GroupName"] = GroupName;
            _Row["UserID"] = UserID;
            _Row["GroupID"] = GroupID;
            _Row["Layout"] = Layout;
            _Row["Def"] = Def;
            // After Update the row carries its ID, which is stored in m_iGroupLayoutID and
            // returned.
            _Row.Update();
            RetVal = m_iGroupLayoutID =(int)_Row["ID"];
            return RetVal;
        }

        /// <summary>
        /// Same effect as setting Layout: memory first, then the Layout column of this row.
        /// </summary>
        public void UpdateLayout(string p_layout)
        {
            m_sLayout = p_layout;
            UpdateField("Layout", p_layout);
        }
        #endregion

        #region Metodo di aggiornamento campi
        /// <summary>
        /// Mirrors MDBGridLayout.UpdateField but writes to $$GroupLayouts, matching on
        /// m_iGroupLayoutID and wrapping any failure in an MDBException that names the field.
        /// </summary>
        private void UpdateField(string a_sField, object a_Value)
        {
            try
            {
                DbBaseProvider _DbProvider = m_Application.DbProvider;
                string _sWhere = string.Format("{0}={1}",
                _DbProvider.ValidateName("ID"),
                _DbProvider.ValidateValue(this.m_iGroupLayoutID));
                _DbProvider.UpdateField("$$GroupLayouts", a_sField, a_Value, _sWhere);
            }
            catch (MDBException MDBError)
            {
                throw new MDBException((object)this, "field [" + a_sField + "] updating error.", MDBError);
            }
            catch (Exception ex)
            {
                throw new MDBException((object)this, "field [" + a_sField + "] updating error.", ex);
            }
        }
        #endregion
    }
}
