/*
 * A wizard page that lets the user pick one database table. Init builds localized categories and
 * then queries the database once. It reads the class list, the provider's view names and all
 * tables, and sorts each table into one of five dictionaries of ready-made ListView rows. After
 * that, the category checkboxes and the search box only refilter those cached rows, and column
 * clicks swap the sorter. ValidateData requires a selection, and OnOK writes the chosen name into
 * the shared context while resetting the column, link and code settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;


namespace MelviNix
{
    [ComVisible(false)]
    public class SelectTablePage : WizardPage
    {
        /// <summary>
        /// FindTableCategory picks one of these for each table; Other is the fallback when no
        /// earlier rule matches.
        /// </summary>
        internal enum TableCategory
        {
            View,
            Class,
            Lookup,
            System,
            Other//catch all the rest
        }
        /// <summary>
        /// Name is the localized label shown in each row's Category column and on the checkbox.
        /// IsActive decides whether rows of this category are listed.
        /// </summary>
        internal struct CategoryItem
        {
            //nb. struct values initialized to empty/null
            public TableCategory Value;
            public string Name;
            public bool IsActive;

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// This is a mutable struct kept in a field. The handlers change IsActive through the field
        /// itself; working on a copy would drop the change.
        /// </summary>
        internal struct Categories
        {
            //nb. struct values initialized to empty/null
            public CategoryItem ClassTables;
            public CategoryItem LookupTables;
            public CategoryItem SystemTables;
            public CategoryItem OtherViews;
            public CategoryItem OtherTables;
        }

        #region private variables
        /// <summary>
        /// Starts at 0 to match the default comparer set in InitTableList, so the first click on
        /// column 0 switches to descending.
        /// </summary>
        private int currentSortingColumn;
        /// <summary>
        /// Keeps the system-tables checkbox hidden. Because SystemTables also starts inactive,
        /// system tables are fetched but not listed.
        /// </summary>
        private const bool ALLOW_SYSTEM_TABLES = false;
        /// <summary>
        /// Cached rows for each category, keyed by table name. FetchTables fills them once and
        /// FilterTableList reuses them on every refilter.
        /// </summary>
        private Dictionary<string, ListViewItem> otherViews;
        private Dictionary<string, ListViewItem> classTables;
        private Dictionary<string, ListViewItem> lookupTables;
        private Dictionary<string, ListViewItem> systemTables;
        private Dictionary<string, ListViewItem> otherTables;
        /// <summary>
        /// Both lists are read in FetchTables and used only by FindTableCategory, which checks them
        /// with case-sensitive List.Contains.
        /// </summary>
        private List<string> classList;
        private List<string> viewsList;
        private Categories categories;
        #endregion

        #region controls
        private System.ComponentModel.IContainer components;
        private Label _labelCategory;
        private Label _labelTables;
        private ListView _lvTables;
        private ColumnHeader _hdrLabel;
        private ColumnHeader _hdrName;
        private TextBox _textboxSearch;
        private Label _labelSearch;
        private CheckBox _checkViews;
        private CheckBox _checkClassTables;
        private CheckBox _checkLookupTables;
        private CheckBox _checkOtherTables;
        private CheckBox _checkSystemTables;
        #endregion

        #region ctor and init stuff
        /// <summary>
        /// The dictionaries are created here so they exist before Init fills them.
        /// </summary>
        public SelectTablePage() : base()
        {
            InitializeComponent();
            this.otherViews = new Dictionary<string, ListViewItem>();
            this.classTables = new Dictionary<string, ListViewItem>();
            this.lookupTables = new Dictionary<string, ListViewItem>();
            this.systemTables = new Dictionary<string, ListViewItem>();
            this.otherTables = new Dictionary<string, ListViewItem>();
        }

        void InitLangMessages()
        {
            _labelCategory.Text = m_Localizer["Categorie_"];
            _labelTables.Text = m_Localizer["Tabelle_disponibili_"];
            _labelSearch.Text = m_Localizer["Cerca_"];
            _checkViews.Text = m_Localizer["Altre_viste"];
            _checkClassTables.Text = m_Localizer["Tabelle_di_classe"];
            _checkLookupTables.Text = m_Localizer["Tabelle_di_lookup"];
            _checkSystemTables.Text = m_Localizer["Tabelle_di_sistema"];
            _checkOtherTables.Text = m_Localizer["Altre_tabelle"];
            _lvTables.Columns[0].Text = m_Localizer["Nome"];
            _lvTables.Columns[1].Text = m_Localizer["Categoria"];
        }

        /// <summary>
        /// Order matters here. Categories must exist before FetchTables, which copies their names
        /// into each row, and before InitControls, which reads their IsActive flags.
        /// </summary>
        public override void Init()
        {
            this.InitCategories();
            this.FetchTables();
            this.InitLangMessages();
            this.InitControls();
        }

        /// <summary>
        /// Sets up tables' categories
        /// </summary>
        private void FetchTables()
        {
            string query = $"SELECT {this.m_App.DbProvider.ValidateName("NomeTabella")} FROM {this.m_App.DbProvider.ValidateName("$$Lista")}";
            // Only PostgreSQL, SQL Server and SQLite get a view query. For any other provider
            // viewsList stays empty, so no table is classed as a view and those tables end up in
            // Other.
            string queryForViews = null;
            if (this.m_App.TypeProvider == TelneVia.EDbProvider.PostgreSql)
            {
                queryForViews = "SELECT table_name FROM INFORMATION_SCHEMA.views WHERE table_schema = 'public'";//fetch only views in public schema!!
            }
            else if (this.m_App.TypeProvider == TelneVia.EDbProvider.MSSqlServer)
            {
                queryForViews = "SELECT name FROM sys.views";
            }
            else if (this.m_App.TypeProvider == TelneVia.EDbProvider.SQLite)
            {
                queryForViews = "SELECT name FROM sqlite_master WHERE type ='view'";
            }

            this.classList = this.m_App.DbProvider.GetData<string>(query).ToList();

            if (!string.IsNullOrEmpty(queryForViews))
            {
                this.viewsList = this.m_App.DbProvider.GetData<string>(queryForViews).ToList();
            }
            else
            {
                this.viewsList = new List<string>();
            }

            List<string> allTables = this.m_App.DbProvider.GetAllTables();
            //always sort one last time before inserting data in dictionaries
            allTables.Sort();

            // Each table gets exactly one category. The ContainsKey checks mean a name that
            // appears twice is added once, instead of Add throwing.
            foreach (string tableName in allTables.ToList())
            {
                TableCategory tableCategory = this.FindTableCategory(tableName);
                switch (tableCategory)
                {
                    case TableCategory.Class:
                        if (!this.classTables.ContainsKey(tableName))
                        {
                            this.classTables.Add(tableName, this.CreateLVItem(tableName, categories.ClassTables.ToString()));
                        }
                        break;
                    case TableCategory.Lookup:
                        if (!this.lookupTables.ContainsKey(tableName))
                        {
                            this.lookupTables.Add(tableName, this.CreateLVItem(tableName, categories.LookupTables.ToString()));
                        }
                        break;
                    case TableCategory.System:
                        if (!this.systemTables.ContainsKey(tableName))
                        {
                            this.systemTables.Add(tableName, this.CreateLVItem(tableName, categories.SystemTables.ToString()));
                        }
                        break;
                    case TableCategory.View:
                        if (!this.otherViews.ContainsKey(tableName))
                        {
                            this.otherViews.Add(tableName, this.CreateLVItem(tableName, categories.OtherViews.ToString()));
                        }
                        break;
                    default:
                        //other tables and anything not matched above
                        if (!this.otherTables.ContainsKey(tableName))
                        {
                            this.otherTables.Add(tableName, this.CreateLVItem(tableName, categories.OtherTables.ToString()));
                        }
                        break;
                }//end switch
            }
        }

        /// <summary>
        /// Rules are tried in order, so a name in the class list wins even if it starts with $.
        /// "$X" is a lookup table (one $ then a non-$ character) and "$$Lista" is a system table. A
        /// lone "$" matches neither pattern and falls through to the view check.
        /// </summary>
        private TableCategory FindTableCategory(string tableName)
        {
            if (this.classList.Contains(tableName))
                return TableCategory.Class;
            if (Regex.Match(tableName, @"^\$[^\$].*", RegexOptions.IgnoreCase).Success)
                return TableCategory.Lookup;
            if (Regex.Match(tableName, @"^\$\$.*", RegexOptions.IgnoreCase).Success)
                return TableCategory.System;
            if (this.viewsList.Contains(tableName))
                return TableCategory.View;
            return TableCategory.Other;
        }

        private void InitControls()
        {
            this.InitCategoryChecks();
            this.InitTableList();
        }

        /// <summary>
        /// The IsActive values set here become the starting checkbox states in InitCategoryChecks.
        /// </summary>
        private void InitCategories()
        {
            //populate categories - only other tables and other views are active by default
            categories.ClassTables = new CategoryItem() { Value = TableCategory.Class, Name = m_Localizer["Tabelle_di_classe"], IsActive = false };
            categories.LookupTables = new CategoryItem() { Value = TableCategory.Lookup, Name = m_Localizer["Tabelle_di_lookup"], IsActive = false };
            categories.SystemTables = new CategoryItem() { Value = TableCategory.System, Name = m_Localizer["Tabelle_di_sistema"], IsActive = false };
            categories.OtherTables = new CategoryItem() { Value = TableCategory.Other, Name = m_Localizer["Altre_tabelle"], IsActive = true };
            categories.OtherViews = new CategoryItem() { Value = TableCategory.View, Name = m_Localizer["Altre_viste"], IsActive = true };
        }

        /// <summary>
        /// Setting Checked raises CheckedChanged only when the value changes. So turning on Views
        /// and Other here runs their handlers, which write the same flag back and refilter the
        /// list.
        /// </summary>
        private void InitCategoryChecks()
        {
            this._checkViews.Checked = categories.OtherViews.IsActive;
            this._checkClassTables.Checked = categories.ClassTables.IsActive;
            this._checkLookupTables.Checked = categories.LookupTables.IsActive;
            this._checkOtherTables.Checked = categories.OtherTables.IsActive;

            this._checkSystemTables.Visible = ALLOW_SYSTEM_TABLES;
            this._checkSystemTables.Checked = categories.SystemTables.IsActive;

            // For Access only the checkbox is hidden; OtherViews stays active.
            if (this.m_App.DbProvider.DbProvider == TelneVia.EDbProvider.MSAccess)
            {
                this._checkViews.Visible = false;
            }
        }

        /// <summary>
        /// Assigning a sorter makes the ListView sort the rows just added, by name in ascending
        /// order.
        /// </summary>
        private void InitTableList()
        {
            FilterTableList();
            this._lvTables.ListViewItemSorter = new ListViewItemComparer();

        }
        #endregion

        #region UI manipulators
        /// <summary>
        /// Rebuilds the visible list from the cached rows without querying the database. A table is
        /// shown when its category is active and its name contains the search text, ignoring case.
        /// An empty search box matches every name, because IndexOf with an empty string returns 0.
        /// </summary>
        private void FilterTableList()
        {
            //this is actually the least time consuming alternative since we don't want to keep querying the DB repeatedly
            this._lvTables.Items.Clear();
            // Between BeginUpdate and EndUpdate the ListView does not repaint for each added row.
            this._lvTables.BeginUpdate();

            if (categories.OtherViews.IsActive)
            {
                foreach (KeyValuePair<string, ListViewItem> itemPair in this.otherViews)
                {
                    if (categories.OtherViews.IsActive && itemPair.Key.IndexOf(this._textboxSearch.Text, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        this._lvTables.Items.Add(this.otherViews[itemPair.Key]);
                    }
                }
            }

            if (categories.ClassTables.IsActive)
            {
                foreach (KeyValuePair<string, ListViewItem> itemPair in this.classTables)
                {
                    if (categories.ClassTables.IsActive && itemPair.Key.IndexOf(this._textboxSearch.Text, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        this._lvTables.Items.Add(this.classTables[itemPair.Key]);
                    }
                }
            }

            if (categories.LookupTables.IsActive)
            {
                foreach (KeyValuePair<string, ListViewItem> itemPair in this.lookupTables)
                {
                    if (categories.LookupTables.IsActive && itemPair.Key.IndexOf(this._textboxSearch.Text, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        this._lvTables.Items.Add(this.lookupTables[itemPair.Key]);
                    }
                }
            }

            if (categories.SystemTables.IsActive)
            {
                foreach (KeyValuePair<string, ListViewItem> itemPair in this.systemTables)
                {
                    if (categories.SystemTables.IsActive && itemPair.Key.IndexOf(this._textboxSearch.Text, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        this._lvTables.Items.Add(this.systemTables[itemPair.Key]);
                    }
                }
            }

            if (categories.OtherTables.IsActive)
            {
                foreach (KeyValuePair<string, ListViewItem> itemPair in this.otherTables)
                {
                    if (categories.OtherTables.IsActive && itemPair.Key.IndexOf(this._textboxSearch.Text, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        this._lvTables.Items.Add(this.otherTables[itemPair.Key]);
                    }
                }
            }
            this._lvTables.EndUpdate();
        }
        #endregion

        #region helpers
        /// <summary>
        /// The first array element becomes the item's Text, which is column 0 (the name). The
        /// second becomes the subitem that column 1 shows and sorts on.
        /// </summary>
        private ListViewItem CreateLVItem(string tableName, string categoryName)
        {
            return new ListViewItem(new[] { tableName, categoryName });
        }
        #endregion

        #region handled events
        /// <summary>
        /// Reads the first selected row. The list allows only one selection, and ValidateData
        /// reports an error when none is selected. The name becomes both the table and the project
        /// name, and settings left from an earlier choice are cleared.
        /// </summary>
        public override void OnOK()
        {
            string sSelTable = _lvTables.SelectedItems[0].Text;
            m_Context._TableName = sSelTable;
            m_Context._ProjectName = sSelTable;
            m_Context._TableColumns.Clear();
            m_Context._LinkName = string.Empty;
            m_Context._LinkColumns.Clear();
            m_Context._Standard = false;
            m_Context._Codice = string.Empty;            
		}

        /// <summary>
        /// Each keystroke refilters the cached rows.
        /// </summary>
        private void _textboxSearch_TextChanged(object sender, EventArgs e)
        {
            this.FilterTableList();
        }

        private void GeneralCheckChanged()
        {
            this.FilterTableList();
        }

        /// <summary>
        /// Each checkbox handler copies its state into the matching category and then refilters.
        /// </summary>
        private void _checkViews_CheckedChanged(object sender, EventArgs e)
        {
            this.categories.OtherViews.IsActive = _checkViews.Checked;
            this.GeneralCheckChanged();
        }

        private void _checkClassTables_CheckedChanged(object sender, EventArgs e)
        {
            this.categories.ClassTables.IsActive = _checkClassTables.Checked;
            this.GeneralCheckChanged();
        }

        private void _checkLookupTables_CheckedChanged(object sender, EventArgs e)
        {
            this.categories.LookupTables.IsActive = _checkLookupTables.Checked;
            this.GeneralCheckChanged();
        }

        private void _checkOtherTables_CheckedChanged(object sender, EventArgs e)
        {
            this.categories.OtherTables.IsActive = _checkOtherTables.Checked;
            this.GeneralCheckChanged();
        }

        private void _checkSystemTables_CheckedChanged(object sender, EventArgs e)
        {
            this.categories.SystemTables.IsActive = _checkSystemTables.Checked;
            this.GeneralCheckChanged();
        }

        /// <summary>
        /// Flipped by repeated clicks on the same column and reset to ascending when a different
        /// column is clicked.
        /// </summary>
        private bool currentlyAscending = true;

        /// <summary>
        /// A new comparer is created on each click because its column and direction are fixed when
        /// it is constructed. Assigning it re-sorts the list.
        /// </summary>
        private void _lvTables_ColumnClick(object o, ColumnClickEventArgs e)
        {
            if (e.Column == this.currentSortingColumn)
            {
                this.currentlyAscending = !this.currentlyAscending;
                this._lvTables.ListViewItemSorter = new ListViewItemComparer(e.Column, this.currentlyAscending);
            }
            else
            {
                this._lvTables.ListViewItemSorter = new ListViewItemComparer(e.Column);

                this.currentSortingColumn = e.Column;
                this.currentlyAscending = true;
            }
        }

        /// <summary>
        /// Returns false with a localized message when no row is selected, which keeps OnOK from
        /// reading an empty selection.
        /// </summary>
        public override bool ValidateData(ref string sErrMsg)
        {
            if (this._lvTables.SelectedIndices.Count == 0)
            {
                sErrMsg = m_Localizer["selezionare_tabella"];
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits the width with integer arithmetic. At width 408, column 0 gets 408/2 - 20 = 184
        /// and column 1 gets 408 - 184 - 25 = 199.
        /// </summary>
        public void SelectTablePage_SizeChanged(object sender, EventArgs e)
        {
            this._lvTables.Columns[0].Width = this._lvTables.Width / 2 - 20;
            this._lvTables.Columns[1].Width = this._lvTables.Width - this._lvTables.Columns[0].Width - 25;
        }
		#endregion

        #region designer
        /// <summary>
        /// Disposes the designer's component container when it was created, then lets the base
        /// class clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls and wires their events. The English texts set here are replaced by
        /// localized ones in InitLangMessages during Init.
        /// </summary>
        private void InitializeComponent()
        {
            this._labelCategory = new Label();
            this._labelTables = new Label();
            this._lvTables = new ListView();
            this._hdrLabel = new ColumnHeader();
            this._hdrName = new ColumnHeader();
            this._textboxSearch = new TextBox();
            this._labelSearch = new Label();
            this._checkViews = new CheckBox();
            this._checkClassTables = new CheckBox();
            this._checkLookupTables = new CheckBox();
            this._checkOtherTables = new CheckBox();
            this._checkSystemTables = new CheckBox();
            this.SuspendLayout();
            // 
            // _labelCategory
            // 
            this._labelCategory.AutoSize = true;
            this._labelCategory.Location = new System.Drawing.Point(3, 12);
            this._labelCategory.Name = "_labelCategory";
            this._labelCategory.Size = new System.Drawing.Size(52, 13);
            this._labelCategory.TabIndex = 0;
            this._labelCategory.Text = "Category:";
            // 
            // _labelTables
            // 
            this._labelTables.AutoSize = true;
            this._labelTables.Location = new System.Drawing.Point(3, 116);
            this._labelTables.Name = "_labelTables";
            this._labelTables.Size = new System.Drawing.Size(84, 13);
            this._labelTables.TabIndex = 2;
            this._labelTables.Text = "Available tables:";
            // 
            // _lvTables
            // 
            this._lvTables.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._lvTables.Columns.AddRange(new ColumnHeader[] { this._hdrLabel, this._hdrName });
            this._lvTables.FullRowSelect = true;
            this._lvTables.HideSelection = false;
            this._lvTables.Location = new System.Drawing.Point(6, 132);
            this._lvTables.MultiSelect = false;
            this._lvTables.Name = "_lvTables";
            this._lvTables.Size = new System.Drawing.Size(408, 295);
            this._lvTables.TabIndex = 7;
            this._lvTables.UseCompatibleStateImageBehavior = false;
            this._lvTables.View = View.Details;
            this._lvTables.ColumnClick += new ColumnClickEventHandler(this._lvTables_ColumnClick);
            // 
            // _hdrLabel
            // 
            this._hdrLabel.Text = "Name";
            this._hdrLabel.Width = 250;
            // 
            // _hdrName
            // 
            this._hdrName.Text = "Category";
            this._hdrName.Width = 130;
            // 
            // _textboxSearch
            // 
            this._textboxSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._textboxSearch.Location = new System.Drawing.Point(6, 93);
            this._textboxSearch.Name = "_textboxSearch";
            this._textboxSearch.Size = new System.Drawing.Size(408, 20);
            this._textboxSearch.TabIndex = 8;
            this._textboxSearch.TextChanged += new EventHandler(this._textboxSearch_TextChanged);
            // 
            // _labelSearch
            // 
            this._labelSearch.AutoSize = true;
            this._labelSearch.Location = new System.Drawing.Point(3, 77);
            this._labelSearch.Name = "_labelSearch";
            this._labelSearch.Size = new System.Drawing.Size(44, 13);
            this._labelSearch.TabIndex = 9;
            this._labelSearch.Text = "Search:";
            // 
            // _checkViews
            // 
            this._checkViews.AutoSize = true;
            this._checkViews.Location = new System.Drawing.Point(148, 52);
            this._checkViews.Name = "_checkViews";
            this._checkViews.Size = new System.Drawing.Size(82, 17);
            this._checkViews.TabIndex = 10;
            this._checkViews.Text = "Other views";
            this._checkViews.UseVisualStyleBackColor = true;
            this._checkViews.CheckedChanged += new EventHandler(this._checkViews_CheckedChanged);
            // 
            // _checkClassTables
            // 
            this._checkClassTables.AutoSize = true;
            this._checkClassTables.Location = new System.Drawing.Point(6, 32);
            this._checkClassTables.Name = "_checkClassTables";
            this._checkClassTables.Size = new System.Drawing.Size(82, 17);
            this._checkClassTables.TabIndex = 11;
            this._checkClassTables.Text = "Class tables";
            this._checkClassTables.UseVisualStyleBackColor = true;
            this._checkClassTables.CheckedChanged += new EventHandler(this._checkClassTables_CheckedChanged);
            // 
            // _checkLookupTables
            // 
            this._checkLookupTables.AutoSize = true;
            this._checkLookupTables.Location = new System.Drawing.Point(6, 52);
            this._checkLookupTables.Name = "_checkLookupTables";
            this._checkLookupTables.Size = new System.Drawing.Size(93, 17);
            this._checkLookupTables.TabIndex = 12;
            this._checkLookupTables.Text = "Lookup tables";
            this._checkLookupTables.UseVisualStyleBackColor = true;
            this._checkLookupTables.CheckedChanged += new EventHandler(this._checkLookupTables_CheckedChanged);
            // 
            // _checkOtherTables
            // 
            this._checkOtherTables.AutoSize = true;
            this._checkOtherTables.Location = new System.Drawing.Point(148, 32);
            this._checkOtherTables.Name = "_checkOtherTables";
            this._checkOtherTables.Size = new System.Drawing.Size(83, 17);
            this._checkOtherTables.TabIndex = 13;
            this._checkOtherTables.Text = "Other tables";
            this._checkOtherTables.UseVisualStyleBackColor = true;
            this._checkOtherTables.CheckedChanged += new EventHandler(this._checkOtherTables_CheckedChanged);
            // 
            // _checkSystemTables
            // 
            this._checkSystemTables.AutoSize = true;
            this._checkSystemTables.Location = new System.Drawing.Point(290, 32);
            this._checkSystemTables.Name = "_checkSystemTables";
            this._checkSystemTables.Size = new System.Drawing.Size(91, 17);
            this._checkSystemTables.TabIndex = 14;
            this._checkSystemTables.Text = "System tables";
            this._checkSystemTables.UseVisualStyleBackColor = true;
            this._checkSystemTables.Visible = false;
            this._checkSystemTables.CheckedChanged += new EventHandler(this._checkSystemTables_CheckedChanged);
            // 
            // SelectTablePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this._checkSystemTables);
            this.Controls.Add(this._checkOtherTables);
            this.Controls.Add(this._checkLookupTables);
            this.Controls.Add(this._checkClassTables);
            this.Controls.Add(this._checkViews);
            this.Controls.Add(this._labelSearch);
            this.Controls.Add(this._textboxSearch);
            this.Controls.Add(this._lvTables);
            this.Controls.Add(this._labelTables);
            this.Controls.Add(this._labelCategory);
            this.MinimumSize = new System.Drawing.Size(420, 0);
            this.Name = "SelectTablePage";
            this.Size = new System.Drawing.Size(420, 430);
            this.SizeChanged += new EventHandler(this.SelectTablePage_SizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
	}
}
