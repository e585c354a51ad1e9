/*
 * Lets the user edit, for one network, a named configuration that ties each meter to its aqueduct,
 * district, plant, source and supply line, with per-meter in/out flags and a validity period.
 * Configurations are listed from a header table, and their rows come either from a details table
 * or from a spatial query over the network's class tables. The grid is bound to a DataTable whose
 * pending changes decide when the user is asked to save before switching, copying or closing.
 * Saving rewrites the header and then replaces every detail row of that configuration in one
 * transaction. A single SqlConnection is shared, and each database method opens and closes it by
 * itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils.Extensions;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using ObneRex;
using System.Data;
using System.Data.SqlClient;

namespace WaterBalance
{
    /// <summary>
    /// Dialog that holds one shared connection, the id of the configuration being edited and a
    /// DevExpress banded grid bound to a DataTable built by CreateGridDataTable.
    /// </summary>
    public class WaterBalanceConfigDlg : Form
    {
        /// <summary>
        /// Kept closed between calls: each method that queries opens and closes it, so a method
        /// that has it open must not call another one that opens it.
        /// </summary>
        private SqlConnection connection;
        private int networkId;
        /// <summary>
        /// Id of the configuration being edited, taken from the combo row; -1 marks a configuration
        /// not yet written to the header table, and a save replaces it with the inserted id.
        /// </summary>
        private object? currentConfigId;
        /// <summary>
        /// Header table (id, name, network, start and end date) and details table (one row per
        /// meter and channel) used by every query below.
        /// </summary>
        private const string CONFIG_LIST_TABLE_NAME = "$$water_balance_config";
        private const string CONFIG_DETAILS_TABLE_NAME = "$$water_balance_config_details";

        /// <summary>
        /// Invoked on double-click of an asset cell with the two parts of the cell's identifier
        /// split at '!' and a highlight flag; nothing happens when no handler is set.
        /// </summary>
        public Action<string, string, bool> NavigaCallback { get; set; }
        /// <summary>
        /// True as soon as any row is added, modified or deleted, because GetChanges returns null
        /// only when the table has no pending changes; AcceptChanges after a save resets it.
        /// </summary>
        private bool unsavedChanges => grid.DataSource is DataTable dt && dt.GetChanges() != null;
        /// <summary>
        /// Created when the field is initialised, so PopulateConfigSelector and the populate
        /// methods can use it before CreateGridView gives it a view and adds it to the form.
        /// </summary>
        private GridControl grid = new GridControl();

        public WaterBalanceConfigDlg(string connectionString, int networkId)
        {
            // Only stored here; no connection is opened until a query runs.
            connection = new SqlConnection(connectionString);
            this.networkId = networkId;

            // Designer controls, including the combo used on the next lines, must exist before the
            // selector is filled.
            InitializeComponent();
            PopulateConfigSelector();
            // Items of a combo bound to a DataTable are DataRowView objects, so the id is read by
            // column name; it stays null when the combo has no selection.
            currentConfigId = ((DataRowView?)cbConfigSelection.SelectedItem)?["id"];
            CreateGridView();
            CreateContextMenu();

            // The view and its columns must exist before data is bound. When the selected
            // configuration has no stored rows, or is the -1 placeholder, the grid is built from
            // the network's spatial data instead.
            if (!PopulateViewFromTable())
            {
                PopulateViewFromClasses(keepCurrentData: false);
            }
        }

        /// <summary>
        /// Metodo per il recupero dalla tabella dei dati di configurazione per il riempimento della griglia principale
        /// </summary>
        private bool PopulateViewFromTable()
        {
            // Returns false without touching the grid when nothing is selected or the selection is
            // the unsaved -1 placeholder; callers then keep or rebuild the grid themselves.
            if (cbConfigSelection.SelectedItem == null) return false;
            DataRowView? selectedConfig = (DataRowView?)cbConfigSelection.SelectedItem;
            if (selectedConfig == null) return false;
            int idConfig = (Int32)selectedConfig["id"];
            if (idConfig == -1) return false;

            // Builds one SELECT per meter table joined with UNION ALL; with tables T1 and T2 it
            // yields "SELECT ... FROM [T1] UNION ALL SELECT ... FROM [T2]". With no tables,
            // DefaultIfEmpty supplies a one-row SELECT of NULLs so the derived table below stays
            // valid SQL.
            string classi = GetTabelleDaClasseEraclito(EraclitoClasses.Misuratore).Select((string tabella) => "SELECT [NM_U_ID], [TAG_TLC_MIS] FROM [" + tabella + "]")
                .DefaultIfEmpty("SELECT CAST(NULL AS NVARCHAR(MAX)) AS [NM_U_ID], CAST(NULL AS NVARCHAR(MAX)) AS [TAG_TLC_MIS]")
                .Aggregate((string a, string b) =>
                {
                    return a + " UNION ALL " + b;
                });

            // The LEFT JOIN keeps every stored detail row and adds the meter's NM_U_ID by matching
            // the stored code to TAG_TLC_MIS; that value is only shown in the grid and is not
            // among the bulk-copy mappings used on save.
            string query = $@"SELECT A.*, B.[NM_U_ID] AS nm_u_id_misuratore FROM [{CONFIG_DETAILS_TABLE_NAME}] A LEFT JOIN ({classi}) B   ON A.[misuratore] = B.[TAG_TLC_MIS] WHERE A.[id_config] = @configId";

            SqlCommand cmd = new SqlCommand(query, connection);
            cmd.Parameters.AddWithValue("@configId", idConfig);

            // Filling the prebuilt table keeps the column types and defaults the grid and the
            // add-row menu rely on.
            DataTable dt = CreateGridDataTable();

            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                da.Fill(dt);
            }

            // Replaces the grid source, which discards any pending edits of the previous table;
            // callers ask about unsaved changes before getting here.
            grid.DataSource = dt;

            // An existing configuration with zero detail rows also returns false.
            return dt.Rows.Count > 0;
        }

        /// <summary>
        /// Metodo per il recupero dalle classi Eraclito dei dati per il riempimento della griglia principale
        /// </summary>
        private void PopulateViewFromClasses(bool keepCurrentData)
        {
            (bool okMis, string qGeomMisturatori) = GetQueryGeometryPerClasseEraclito(EraclitoClasses.Misuratore);
            (bool okAcq, string qGeomAcquedotti) = GetQueryGeometryPerClasseEraclito(EraclitoClasses.Acquedotto);
            (bool okDis, string qGeomDistretti) = GetQueryGeometryPerClasseEraclito(EraclitoClasses.Distretto);
            (bool okImp, string qGeomImpianti) = GetQueryGeometryPerClasseEraclito(EraclitoClasses.Impianto);
            (bool okSor, string qGeomSorgenti) = GetQueryGeometryPerClasseEraclito(EraclitoClasses.Sorgente);

            // Every one of the five asset classes must have at least one table in the network,
            // because the query below joins all five; missing ones are listed and the grid keeps
            // its current content.
            StringBuilder message = new StringBuilder();
            message.AppendLine("Non è possibile popolare la griglia con i dati del network attuale perché non contiene almeno una categoria di classi:");

            if (!okMis || !okAcq || !okDis || !okImp || !okSor)
            {
                if (!okMis)
                {
                    message.AppendLine("- Misuratori");
                }
                if (!okAcq)
                {
                    message.AppendLine("- Acquedotti");
                }
                if (!okDis)
                {
                    message.AppendLine("- Distretti");
                }
                if (!okImp)
                {
                    message.AppendLine("- Impianti");
                }
                if (!okSor)
                {
                    message.AppendLine("- Sorgenti");
                }

                message.AppendLine("È necessario aggiungere le classi indicate al network.");
                MessageBox.Show(message.ToString());
                return;
            }

            // Starts from meters with a non-null tag and attaches aqueduct, district and plant by
            // geometric intersection and the source by its meter field. The joins are LEFT, so a
            // meter outside every area still appears with empty columns, and a meter intersecting
            // two districts appears once per district.
            string query = @$"SELECT a.[NM_U_ID] AS acquedotto, 
  d.[NM_U_ID] AS distretto, 
  i.[NM_U_ID] AS impianto, 
  s.[NM_U_ID] AS sorgente, 
  m.[NM_U_ID] AS nm_u_id_misuratore, 
  m.[{GetOtherFieldName(EraclitoClasses.Misuratore)}] AS misuratore 
 FROM {qGeomMisturatori} m 
 LEFT JOIN {qGeomAcquedotti} a ON m.Geometry.STIntersects(a.Geometry) = 1 
 LEFT JOIN {qGeomDistretti} d ON m.Geometry.STIntersects(d.Geometry) = 1 
 LEFT JOIN {qGeomImpianti} i ON m.Geometry.STIntersects(i.Geometry) = 1 
 LEFT JOIN {qGeomSorgenti} s ON s.[NM_MISURATORE] = m.NM_U_ID 
 WHERE m.[{GetOtherFieldName(EraclitoClasses.Misuratore)}] IS NOT NULL ORDER BY a.[NM_U_ID], d.[NM_U_ID], i.[NM_U_ID], m.[{GetOtherFieldName(EraclitoClasses.Misuratore)}]";

            // Rows loaded by Fill are in the Unchanged state, so a freshly rebuilt grid does not
            // count as unsaved.
            DataTable dt = CreateGridDataTable();
            using (SqlDataAdapter da = new SqlDataAdapter(query, connection))
            {
                da.Fill(dt);
            }

            // When merging, only meters whose code is not already in the grid are appended;
            // existing rows and their edits are left as they are.
            if (keepCurrentData)
            {
                if (grid.DataSource is not DataTable currentDt)
                {
                    grid.DataSource = dt;
                    return;
                }

                // Deleted rows are skipped because their field values cannot be read; their codes
                // therefore count as missing and may be added back.
                HashSet<string> currentValues = currentDt.AsEnumerable().Where(r => r.RowState != DataRowState.Deleted).Select(r => r.Field<string>("misuratore")).ToHashSet();
                foreach (DataRow row in dt.Rows)
                {
                    // HashSet.Add returns false for a code already present, which also drops later
                    // rows of dt with the same code, such as a meter intersecting two districts.
                    // The null-forgiving operator relies on the query's IS NOT NULL filter on the
                    // tag.
                    if (currentValues.Add(row.Field<string>("misuratore")!))
                    {
                        currentDt.ImportRow(row);
                    }
                }
            }
            else
            {
                // Without merging the whole table is replaced and any pending edits are dropped.
                grid.DataSource = dt;
            }
        }

        /// <summary>
        /// Metodo per il salvataggio su database delle modifiche effettuate sulla griglia principale
        /// </summary>
        private bool SaveConfigToTable()
        {
            DataTable? dataTable = (DataTable?)grid.DataSource;
            if (dataTable == null) return false;

            // Deleted rows are excluded in both checks because reading a field of a deleted row
            // throws; only validated rows must carry an aqueduct and a meter code.
            bool errors = dataTable.Rows.Cast<DataRow>().Any((DataRow row) => row.RowState != DataRowState.Deleted && (bool)row["validato"] && IsNullOrEmpty(row["acquedotto"]));
            if (errors)
            {
                MessageBox.Show("Ogni misuratore validato deve avere un acquedotto associato.");
                return false;
            }

            errors = dataTable.Rows.Cast<DataRow>().Any((DataRow row) => row.RowState != DataRowState.Deleted && (bool)row["validato"] && IsNullOrEmpty(row["misuratore"]));
            if (errors)
            {
                MessageBox.Show("Ogni misuratore validato deve avere un codice misuratore associato.");
                return false;
            }

            // Opened outside the try, so a failure to open is not caught by the SqlException
            // handler below and reaches the caller.
            connection.Open();
            try
            {
                // currentConfigId is preferred over the combo because after a first save it holds
                // the newly inserted id while the combo may still show the -1 row.
                int idConfig = (Int32)(currentConfigId ?? ((DataRowView)cbConfigSelection.SelectedItem)["id"]);
                // -1 inserts a new header row; any other id updates the existing one. A checked
                // "currently valid" box stores NULL as the end date in both branches.
                if (idConfig == -1)
                {
                    SqlCommand cmd = new SqlCommand($@"INSERT INTO [{CONFIG_LIST_TABLE_NAME}] (nome, id_network, data_inizio, data_fine) 
 OUTPUT Inserted.id 
 VALUES (@name, @networkId, @dataInizio, @dataFine)", connection);

                    cmd.Parameters.AddWithValue("@name", txtConfigName.Text);
                    cmd.Parameters.AddWithValue("@networkId", networkId);
                    cmd.Parameters.AddWithValue("@dataInizio", dtpInizioValidita.Value);
                    cmd.Parameters.AddWithValue("@dataFine", cbConfigurazioneValida.Checked ? DBNull.Value : dtpFineValidita.Value);

                    // OUTPUT Inserted.id makes ExecuteScalar return the id generated by the
                    // server, which is then kept so the next save updates instead of inserting
                    // again.
                    idConfig = (Int32)cmd.ExecuteScalar();
                    currentConfigId = idConfig;
                }
                else
                {
                    SqlCommand cmd = new SqlCommand($@"UPDATE [{CONFIG_LIST_TABLE_NAME}] 
SET nome = @name, data_inizio = @dataInizio, data_fine = @dataFine 
WHERE id = @id", connection);

                    cmd.Parameters.AddWithValue("@name", txtConfigName.Text);
                    cmd.Parameters.AddWithValue("@dataInizio", dtpInizioValidita.Value);
                    cmd.Parameters.AddWithValue("@dataFine", cbConfigurazioneValida.Checked ? DBNull.Value : dtpFineValidita.Value);
                    cmd.Parameters.AddWithValue("@id", idConfig);

                    cmd.ExecuteNonQuery();
                }

                // Each remaining row is stamped with the header id before the copy, so rows
                // created by copying a configuration (id_config -1) are stored under the new id.
                dataTable.AsEnumerable().Where((DataRow row) => row.RowState != DataRowState.Deleted).ForEach((DataRow row) =>
                {
                    row["id_config"] = idConfig;
                });

                // Only the delete and the bulk copy run inside this transaction; the header INSERT
                // or UPDATE above has already executed.
                using (SqlTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // Rimuovi i precedenti valori di configurazione
                        using (SqlCommand cmd = new SqlCommand($@"DELETE FROM [{CONFIG_DETAILS_TABLE_NAME}] WHERE [id_config] = @configId", connection, transaction))
                        {
                            // All stored rows of this configuration are removed first so the bulk
                            // copy below becomes the full new content, including the effect of
                            // rows deleted in the grid.
                            cmd.Parameters.AddWithValue("@configId", idConfig);
                            cmd.ExecuteNonQuery();
                        }

                        // Salva la configurazione corrente
                        using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection, SqlBulkCopyOptions.Default, transaction))
                        {
                            // Maps grid columns to details columns by name; nm_u_id_misuratore is
                            // left out because it is derived at load time from the meter tables.
                            bulkCopy.ColumnMappings.Add("id", "id");
                            bulkCopy.ColumnMappings.Add("id_config", "id_config");
                            bulkCopy.ColumnMappings.Add("validato", "validato");
                            bulkCopy.ColumnMappings.Add("acquedotto", "acquedotto");
                            bulkCopy.ColumnMappings.Add("distretto", "distretto");
                            bulkCopy.ColumnMappings.Add("impianto", "impianto");
                            bulkCopy.ColumnMappings.Add("sorgente", "sorgente");
                            bulkCopy.ColumnMappings.Add("misuratore", "misuratore");
                            bulkCopy.ColumnMappings.Add("canale", "canale");
                            bulkCopy.ColumnMappings.Add("prelievo_amb", "prelievo_amb");
                            bulkCopy.ColumnMappings.Add("adduzione", "adduzione");
                            bulkCopy.ColumnMappings.Add("adduzione_in", "adduzione_in");
                            bulkCopy.ColumnMappings.Add("adduzione_out", "adduzione_out");
                            bulkCopy.ColumnMappings.Add("impianto_in", "impianto_in");
                            bulkCopy.ColumnMappings.Add("impianto_out", "impianto_out");
                            bulkCopy.ColumnMappings.Add("impianto_stoccato", "impianto_stoccato");
                            bulkCopy.ColumnMappings.Add("impianto_scarico", "impianto_scarico");
                            bulkCopy.ColumnMappings.Add("distretto_in", "distretto_in");
                            bulkCopy.ColumnMappings.Add("distretto_out", "distretto_out");
                            bulkCopy.ColumnMappings.Add("acquedotto_in", "acquedotto_in");
                            bulkCopy.ColumnMappings.Add("acquedotto_out", "acquedotto_out");

                            bulkCopy.DestinationTableName = $"[{CONFIG_DETAILS_TABLE_NAME}]";
                            bulkCopy.WriteToServer(dataTable);
                        }

                        // AcceptChanges runs only after a successful commit; it clears
                        // unsavedChanges and drops deleted rows from the table. On failure the
                        // rows stay pending and the exception is rethrown to the outer handler.
                        transaction.Commit();
                        dataTable.AcceptChanges();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    };
                }
            }
            catch (SqlException ex)
            {
                // Only SQL errors are reported and turned into false; other exceptions leave the
                // method after the finally block closes the connection.
                MessageBox.Show("Errore: " + ex.Message);
                return false;
            }
            finally
            {
                if (connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            // Reached only when both the header write and the detail transaction succeeded.
            return true;
        }

        /// <summary>
        /// Metodo per la creazione di una tabella struttura dei dati della griglia principale
        /// </summary>
        private static DataTable CreateGridDataTable()
        {
            // Shared schema for both ways of filling the grid; Fill adds values into these typed
            // columns.
            var dt = new DataTable
            {
                Columns = { { "id", typeof(int) } }
            };
            // -1 in id_config marks rows not yet bound to a stored configuration; every flag
            // defaults to false so new rows never hold DBNull in a checkbox column.
            dt.Columns.Add("id_config", typeof(int)).DefaultValue = -1;
            dt.Columns.Add("validato", typeof(bool)).DefaultValue = false;
            dt.Columns.Add("acquedotto", typeof(string));
            dt.Columns.Add("distretto", typeof(string));
            dt.Columns.Add("impianto", typeof(string));
            dt.Columns.Add("sorgente", typeof(string));
            dt.Columns.Add("misuratore", typeof(string));
            dt.Columns.Add("nm_u_id_misuratore", typeof(string));
            // Channel numbers start at 1; the "Aggiungi canale" menu item gives new channels the
            // highest number for the meter plus one.
            dt.Columns.Add("canale", typeof(Int32)).DefaultValue = 1;
            dt.Columns.Add("prelievo_amb", typeof(bool)).DefaultValue = false;
            dt.Columns.Add("adduzione", typeof(string));
            dt.Columns.Add("adduzione_in", typeof(bool)).DefaultValue = false;
            dt.Columns.Add("adduzione_out", typeof(bool)).DefaultValue = false;
            dt.Columns.Add("impianto_in", typeof(bool)).DefaultValue = false;
            dt.Columns.Add("impianto_out", typeof(bool)).DefaultValue = false;
            dt.Columns.Add("impianto_stoccato", typeof(bool)).DefaultValue = false;
            dt.Columns.Add("impianto_scarico", typeof(bool)).DefaultValue = false;
            dt.Columns.Add("distretto_in", typeof(bool)).DefaultValue = false;
            dt.Columns.Add("distretto_out", typeof(bool)).DefaultValue = false;
            dt.Columns.Add("acquedotto_in", typeof(bool)).DefaultValue = false;
            dt.Columns.Add("acquedotto_out", typeof(bool)).DefaultValue = false;

            return dt;
        }

        /// <summary>
        /// Metodo per la definizione dei valori del menu a tendina per la selezione dei dati di configurazione
        /// </summary>
        private void PopulateConfigSelector()
        {
            // Lists only the configurations of the current network; id, nome and dates are what
            // the selection handler reads back.
            SqlCommand cmd = new SqlCommand($"SELECT [id], [nome], [data_inizio], [data_fine] FROM [{CONFIG_LIST_TABLE_NAME}] WHERE [id_network] = @networkId", connection);
            cmd.Parameters.AddWithValue("@networkId", networkId);

            DataTable dt = new DataTable();
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                da.Fill(dt);
                // An empty list gets one placeholder row with id -1 so the combo always has an
                // item and a first save inserts a new header.
                if (dt.Rows.Count == 0)
                {
                    // The four values follow the column order of the SELECT above: id, nome,
                    // data_inizio, data_fine.
                    dt.Rows.Add(-1, "Nuova configurazione", DateTime.Now, DateTime.Now);
                }

                // Assigning a new DataSource replaces the list, which is how a save reloads the
                // selector with the newly stored configuration.
                cbConfigSelection.DataSource = dt;
                cbConfigSelection.DisplayMember = "nome";
                cbConfigSelection.ValueMember = "id";
                cbConfigSelection.SelectedItem = dt.Rows[0];

            }
        }

        /// <summary>
        /// Metodo chiamato per la definizione grafica e dei ComboBox editor della griglia principale
        /// </summary>
        private void CreateGridView()
        {
            BandedGridView view = new BandedGridView();
            // The view must be assigned before AddColumns, which reads grid.MainView and does
            // nothing when it is null.
            grid.MainView = view;
            view.OptionsView.ShowAutoFilterRow = true;
            view.OptionsView.WaitAnimationOptions = DevExpress.XtraEditors.WaitAnimationOptions.Panel;
            view.OptionsView.EnableAppearanceEvenRow = true;
            view.OptionsSelection.MultiSelect = false;

            // ShowingEditor and RowCellStyle apply the same rule to the in/out flag columns:
            // locked and greyed while the related asset is empty.
            view.ShowingEditor += BandedGridView_ShowingEditor;
            view.RowCellStyle += BandedGridView_RowCellStyle;
            view.ShownEditor += BandedGridView_ShownEditor;
            // Handles the wheel over the grid itself; ShownEditor adds the matching handler to
            // each editor as it opens.
            grid.MouseWheel += Grid_MouseWheel;

            // The grid is added to the content panel only after columns exist, so it never appears
            // without bands.
            AddColumns();
            grid.Dock = DockStyle.Fill;
            tscContent.ContentPanel.Controls.Add(grid);
        }

        /// <summary>
        /// Metodo chiamato quando un editor di colonna è aperto in griglia
        /// </summary>
        private void BandedGridView_ShownEditor(object? sender, EventArgs e)
        {
            Control? activeEditor = ((BandedGridView?)sender)?.ActiveEditor;
            if (activeEditor == null) return;

            // Removing before adding keeps exactly one subscription when the same editor control
            // is shown again for another cell; removing an absent handler does nothing.
            activeEditor.MouseWheel -= ActiveEditor_MouseWheel;
            activeEditor.MouseWheel += ActiveEditor_MouseWheel;
        }

        /// <summary>
        /// Metodo chiamato quando la rotella del mouse viene scrollata in un editor di colonna aperto
        /// </summary>
        private void ActiveEditor_MouseWheel(object? sender, MouseEventArgs e)
        {
            // Any editor that is not a popup editor, or whose popup is closed, passes the wheel to
            // the grid instead of changing its own value.
            PopupBaseEdit? popupEdit = sender as PopupBaseEdit;
            if (popupEdit != null && popupEdit.IsPopupOpen) // Lascio che sia il popup a gestire la rotella
            {
                return;
            }

            // Marking the event handled stops the editor from also processing the wheel after the
            // grid has scrolled.
            ScrollGridView((BandedGridView)grid.MainView, e);
            if (e is HandledMouseEventArgs handledMouseEventArgs)
            {
                handledMouseEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// Metodo chiamato quando la rotella del mouse viene scrollata nella griglia principale
        /// </summary>
        private void Grid_MouseWheel(object? sender, MouseEventArgs e)
        {
            BandedGridView view = (BandedGridView)grid.MainView;

            // With no open editor the grid scrolls by its own means, so this handler only covers
            // the case where an editor would take the wheel.
            if (view.ActiveEditor == null) return;
            PopupBaseEdit? popupEdit = view.ActiveEditor as PopupBaseEdit;
            if (popupEdit != null && popupEdit.IsPopupOpen) // Lascio che sia il popup a gestire la rotella
            {
                return;
            }

            ScrollGridView(view, e);
            if (e is HandledMouseEventArgs handledMouseEventArgs)
            {
                handledMouseEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// Metodo di scroll generico in griglia
        /// </summary>
        private static void ScrollGridView(BandedGridView view, MouseEventArgs e)
        {
            // One wheel notch reports a Delta of 120, so with three lines per notch one notch up
            // gives 3 * 120 / 120 = 3. Multiplying first keeps smaller steps: a Delta of 40 gives
            // 3 * 40 / 120 = 1.
            int delta = SystemInformation.MouseWheelScrollLines * e.Delta / 120;
            // Wheel up (positive delta) lowers the top row index, moving the view towards the
            // first row; wheel down raises it.
            view.TopRowIndex -= delta;
        }

        /// <summary>
        /// Metodo per la definizioe delle colonne chiamate in CreateGridView
        /// </summary>
        private void AddColumns()
        {
            BandedGridView? view = (BandedGridView?)grid.MainView;
            if (view == null)
            {
                return;
            }

            // Each column is created visible on the view and then attached to a band; the band
            // order below is the left-to-right order on screen.
            view.OptionsView.ShowIndicator = false;

            GridBand bandStato = view.Bands.AddBand("Stato");
            BandedGridColumn colValidato = view.Columns.AddVisible("validato", "Validato");
            colValidato.Width = 30;
            bandStato.Columns.Add(colValidato);

            GridBand bandIdentificazioneAsset = view.Bands.AddBand("Identificazione Asset");
            BandedGridColumn colAcquedotto = view.Columns.AddVisible("acquedotto", "Acquedotto");
            BandedGridColumn colDistretto = view.Columns.AddVisible("distretto", "Distretto");
            BandedGridColumn colImpianto = view.Columns.AddVisible("impianto", "Impianto");
            BandedGridColumn colSorgente = view.Columns.AddVisible("sorgente", "Sorgente");
            BandedGridColumn colMisuratore = view.Columns.AddVisible("misuratore", "Misuratore");
            BandedGridColumn colNmUidMisuratore = view.Columns.AddVisible("nm_u_id_misuratore", "Id Misuratore");
            // The identifier and channel columns are read-only: the identifier comes from the join
            // at load time and the channel from the add-channel menu.
            colNmUidMisuratore.OptionsColumn.AllowEdit = false;

            BandedGridColumn colCanale = view.Columns.AddVisible("canale", "Canale");
            colCanale.OptionsColumn.AllowEdit = false;
            colCanale.Width = 40;

            bandIdentificazioneAsset.Columns.Add(colAcquedotto);
            bandIdentificazioneAsset.Columns.Add(colDistretto);
            bandIdentificazioneAsset.Columns.Add(colImpianto);
            bandIdentificazioneAsset.Columns.Add(colSorgente);
            bandIdentificazioneAsset.Columns.Add(colNmUidMisuratore);
            bandIdentificazioneAsset.Columns.Add(colMisuratore);
            bandIdentificazioneAsset.Columns.Add(colCanale);

            GridBand bandFonti = view.Bands.AddBand("Fonti");
            BandedGridColumn colPrelAmb = view.Columns.AddVisible("prelievo_amb", "Prelievo Amb");
            colPrelAmb.Width = 80;
            bandFonti.Columns.Add(colPrelAmb);

            GridBand bandAdduzioni = view.Bands.AddBand("Adduzioni");
            BandedGridColumn colAdduzione = view.Columns.AddVisible("adduzione", "Adduzione");
            BandedGridColumn colIn = view.Columns.AddVisible("adduzione_in", "In");
            BandedGridColumn colOut = view.Columns.AddVisible("adduzione_out", "Out");
            colIn.Width = 30;
            colOut.Width = 30;

            bandAdduzioni.Columns.Add(colAdduzione);
            bandAdduzioni.Columns.Add(colIn);
            bandAdduzioni.Columns.Add(colOut);

            GridBand bandImpianti = view.Bands.AddBand("Impianti");
            BandedGridColumn colImpiantoIn = view.Columns.AddVisible("impianto_in", "In");
            BandedGridColumn colImpiantoOut = view.Columns.AddVisible("impianto_out", "Out");
            BandedGridColumn colImpiantoStoccato = view.Columns.AddVisible("impianto_stoccato", "Stoccato");
            BandedGridColumn colImpiantoScarico = view.Columns.AddVisible("impianto_scarico", "Scarico");
            colImpiantoIn.Width = 30;
            colImpiantoOut.Width = 30;
            colImpiantoStoccato.Width = 40;
            colImpiantoScarico.Width = 40;

            bandImpianti.Columns.Add(colImpiantoIn);
            bandImpianti.Columns.Add(colImpiantoOut);
            bandImpianti.Columns.Add(colImpiantoStoccato);
            bandImpianti.Columns.Add(colImpiantoScarico);

            GridBand bandDistrettiUtenza = view.Bands.AddBand("Distretti Utenza");
            BandedGridColumn colDistrettoIn = view.Columns.AddVisible("distretto_in", "In");
            BandedGridColumn colDistrettoOut = view.Columns.AddVisible("distretto_out", "Out");
            colDistrettoIn.Width = 30;
            colDistrettoOut.Width = 30;

            bandDistrettiUtenza.Columns.Add(colDistrettoIn);
            bandDistrettiUtenza.Columns.Add(colDistrettoOut);

            GridBand bandAcquedotti = view.Bands.AddBand("Acquedotti");
            BandedGridColumn colAcquedottiIn = view.Columns.AddVisible("acquedotto_in", "In");
            BandedGridColumn colAcquedottiOut = view.Columns.AddVisible("acquedotto_out", "Out");
            colAcquedottiIn.Width = 30;
            colAcquedottiOut.Width = 30;
            bandAcquedotti.Columns.Add(colAcquedottiIn);
            bandAcquedotti.Columns.Add(colAcquedottiOut);

            // colonna acquedotto
            DataTable acquedottoDataSource = GetDatiDaClasseEraclito(EraclitoClasses.Acquedotto);
            // Each asset lookup stores NM_U_ID in the cell and shows the text field chosen by
            // GetOtherFieldName; opening on a single click and ignoring the wheel leaves wheel
            // scrolling to the grid handlers.
            var riLookUpEditAcquedotto = new RepositoryItemLookUpEdit
            {
                NullText = "",
                DataSource = acquedottoDataSource,
                DisplayMember = "Descrizione",
                ValueMember = "NM_U_ID",
                ShowDropDown = ShowDropDown.SingleClick,
                AllowMouseWheel = false,
            };
            riLookUpEditAcquedotto.DoubleClick += NavigaAcquedotto_DoubleClick;
            // The repository item is also added to grid.RepositoryItems so the grid holds the
            // editor settings used by the column.
            colAcquedotto.ColumnEdit = riLookUpEditAcquedotto;
            grid.RepositoryItems.Add(riLookUpEditAcquedotto);

            // colonna distretto
            DataTable distrettoDataSource = GetDatiDaClasseEraclito(EraclitoClasses.Distretto);
            var riLookUpEditDistretto = new RepositoryItemLookUpEdit
            {
                NullText = "",
                DataSource = distrettoDataSource,
                DisplayMember = "Descrizione",
                ValueMember = "NM_U_ID",
                ShowDropDown = ShowDropDown.SingleClick,
                AllowMouseWheel = false,
            };
            riLookUpEditDistretto.DoubleClick += NavigaDistretto_DoubleClick;
            colDistretto.ColumnEdit = riLookUpEditDistretto;
            grid.RepositoryItems.Add(riLookUpEditDistretto);

            // colonna impianto
            colImpianto.ColumnEdit = new RepositoryItemLookUpEdit();
            DataTable impiantoDataSource = GetDatiDaClasseEraclito(EraclitoClasses.Impianto);
            var riLookUpEditImpianto = new RepositoryItemLookUpEdit
            {
                NullText = "",
                DataSource = impiantoDataSource,
                DisplayMember = "Descrizione",
                ValueMember = "NM_U_ID",
                ShowDropDown = ShowDropDown.SingleClick,
                AllowMouseWheel = false,
            };
            riLookUpEditImpianto.DoubleClick += NavigaImpianto_DoubleClick;
            colImpianto.ColumnEdit = riLookUpEditImpianto;
            grid.RepositoryItems.Add(riLookUpEditImpianto);

            // colonna sorgente
            colSorgente.ColumnEdit = new RepositoryItemLookUpEdit();
            DataTable sorgenteDataSource = GetDatiDaClasseEraclito(EraclitoClasses.Sorgente);
            var riLookUpEditSorgente = new RepositoryItemLookUpEdit
            {
                NullText = "",
                DataSource = sorgenteDataSource,
                DisplayMember = "Descrizione",
                ValueMember = "NM_U_ID",
                ShowDropDown = ShowDropDown.SingleClick,
                AllowMouseWheel = false,
            };
            riLookUpEditSorgente.DoubleClick += NavigaSorgente_DoubleClick;
            colSorgente.ColumnEdit = riLookUpEditSorgente;
            grid.RepositoryItems.Add(riLookUpEditSorgente);

            // colonna adduzione
            colAdduzione.ColumnEdit = new RepositoryItemLookUpEdit();
            DataTable adduzioniDataSource = GetDatiDaClasseEraclito(EraclitoClasses.Adduzioni);
            var riLookUpEditAdduzioni = new RepositoryItemLookUpEdit
            {
                NullText = "",
                DataSource = adduzioniDataSource,
                DisplayMember = "Descrizione",
                ValueMember = "NM_U_ID",
                ShowDropDown = ShowDropDown.SingleClick,
                AllowMouseWheel = false,
            };
            riLookUpEditAdduzioni.DoubleClick += NavigaAdduzione_DoubleClick;
            colAdduzione.ColumnEdit = riLookUpEditAdduzioni;
            grid.RepositoryItems.Add(riLookUpEditAdduzioni);

            // colonna misuratore
            colMisuratore.ColumnEdit = new RepositoryItemLookUpEdit();
            DataTable misuratoreDataSource = GetDatiDaClasseEraclito(EraclitoClasses.Misuratore);
            // The meter lookup stores and shows the same value, the meter tag, because the grid's
            // misuratore column holds the tag rather than NM_U_ID. It is read-only with its
            // drop-down button hidden, so it only translates and receives double-clicks.
            var riLookUpEditMisuratore = new RepositoryItemLookUpEdit
            {
                NullText = "",
                DataSource = misuratoreDataSource,
                DisplayMember = "Descrizione",
                ValueMember = "Descrizione",
                ReadOnly = true,
                AllowMouseWheel = false,
            };
            // Hides the default drop-down button of the read-only meter editor.
            riLookUpEditMisuratore.Buttons[0].Visible = false;
            riLookUpEditMisuratore.DoubleClick += NavigaMisuratore_DoubleClick;

            colMisuratore.ColumnEdit = riLookUpEditMisuratore;
            grid.RepositoryItems.Add(riLookUpEditMisuratore);

            // valore nullo
            acquedottoDataSource.Rows.Add(null, "Nessun valore");
            distrettoDataSource.Rows.Add(null, "Nessun valore");
            impiantoDataSource.Rows.Add(null, "Nessun valore");
            sorgenteDataSource.Rows.Add(null, "Nessun valore");
            adduzioniDataSource.Rows.Add(null, "Nessun valore");
        }

        /// <summary>
        /// Metodo che ritorna la sorgente dati del menù a tendina per un campo
        /// </summary>
        private DataTable GetDatiDaClasseEraclito(EraclitoClasses eraclitoId)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("NM_U_ID", typeof(string));
            dt.Columns.Add("Descrizione", typeof(string));

            // Returns a two-column table (NM_U_ID, Descrizione) filled from every table of the
            // class; it stays empty when the class has no tables.
            try
            {
                // Called before Open because it opens and closes the shared connection itself;
                // opening first would make its own Open throw.
                List<string> tabelle = GetTabelleDaClasseEraclito(eraclitoId);
                connection.Open();
                string otherFieldName = GetOtherFieldName(eraclitoId);
                foreach (string tabella in tabelle)
                {
                    // Rows with a null display field are skipped, so every entry has text to show.
                    using (var cmd = new SqlCommand($"SELECT [NM_U_ID], [{otherFieldName}] FROM [{tabella}] WHERE [{otherFieldName}] IS NOT NULL", connection))
                    {
                        // Errors on a single table are swallowed so the remaining tables are still
                        // read; rows already added from that table stay.
                        try
                        {
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    DataRow dr = dt.NewRow();
                                    dr["NM_U_ID"] = reader["NM_U_ID"];
                                    // The query excludes nulls, so the fallback to an empty string
                                    // applies only if the value cannot be turned into text.
                                    dr["Descrizione"] = reader[otherFieldName]?.ToString() ?? string.Empty;
                                    dt.Rows.Add(dr);
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
            finally
            {
                if (connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            return dt;
        }

        /// <summary>
        /// Metodo che ritorna le tabelle del network corrente, relative ad una classe eraclito specifica
        /// </summary>
        private List<string> GetTabelleDaClasseEraclito(EraclitoClasses eraclitoId)
        {
            // Opened before the try, so an open failure is not turned into an empty list.
            connection.Open();
            string query = @"SELECT DISTINCT lt.[NomeTabella]
				FROM [$$NetworkClasses] nc
				JOIN [$$Lista] lt ON nc.[CodificaElemento] = lt.[CodificaElemento]
				WHERE nc.[EraclitoClass] = @eraclitoId AND nc.[NetworkID] = @networkId";

            // DISTINCT in the query keeps a table listed once even if several class entries point
            // to it.
            List<string> output = new List<string>();

            try
            {
                using (SqlCommand cmd = new SqlCommand(query, connection))
                {
                    cmd.Parameters.AddWithValue("@eraclitoId", (Int32)eraclitoId);
                    cmd.Parameters.AddWithValue("@networkId", networkId);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Empty table names are skipped so no query is built with an empty
                            // bracketed name.
                            string value = reader["NomeTabella"].ToString()!;
                            if (!string.IsNullOrEmpty(value))
                            {
                                output.Add(value);
                            }
                        }

                        reader.Close();
                    }
                }
            }
            catch (SqlException ex)
            {
                MessageBox.Show("Errore: " + ex.Message);
                // On a SQL error the message is shown and an empty list returned, which callers
                // treat the same as a class with no tables.
                return [];
            }
            finally
            {
                if (connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            return output;
        }

        /// <summary>
        /// Ritorna la query per proiezione che restituisce gli assets per una categoria Eraclito
        /// </summary>
        /// <returns>Coppia di valori (esiteOK, queryProiezione)</returns>
        private (bool, string) GetQueryGeometryPerClasseEraclito(EraclitoClasses eraclitoId)
        {
            // The result is a parenthesised UNION ALL of all tables of the class, ready to be used
            // as a derived table with an alias in the FROM of PopulateViewFromClasses.
            StringBuilder query = new StringBuilder();
            query.Append('(');

            List<string> tabelle = GetTabelleDaClasseEraclito(eraclitoId);

            // No tables yields (false, empty), which PopulateViewFromClasses reports as a missing
            // category.
            if (tabelle.Count == 0)
            {
                return (false, string.Empty);
            }

            foreach (string tabella in tabelle)
            {
                // Length 1 means only the opening parenthesis is present, so the separator goes
                // only between table SELECTs; with T1 and T2 the result is "(SELECT ... FROM [T1]
                // \nUNION ALL \nSELECT ... FROM [T2])".
                if (query.Length > 1)
                {
                    query.Append(" \nUNION ALL \n");
                }

                string extraField = string.Empty;

                // Sources need NM_MISURATORE for their join to the meter, and meters need
                // TAG_TLC_MIS for the selected and filtered code; the other classes expose only id
                // and geometry.
                switch (eraclitoId)
                {
                    case EraclitoClasses.Sorgente:
                        extraField = "[NM_MISURATORE],";
                        break;
                    case EraclitoClasses.Misuratore:
                        extraField = "[TAG_TLC_MIS],";
                        break;
                }

                // Every branch of the UNION must return the same columns, which holds because the
                // extra field depends only on the class, not on the table.
                string srcTableQuery = $"SELECT [NM_U_ID], {extraField} [Geometry] FROM [{tabella}]";

                query.Append(srcTableQuery);
            }

            query.Append(')');

            return (true, query.ToString());
        }

        /// <summary>
        /// Names the column read as display text or meter code for each class: NM_NOME for the area
        /// and line classes, TAG_TLC_MIS for meters, NM_U_ID for sources and any other value.
        /// </summary>
        private static string GetOtherFieldName(EraclitoClasses eraclitoId)
        {
            switch (eraclitoId)
            {
                case EraclitoClasses.Distretto:
                case EraclitoClasses.Adduzioni:
                case EraclitoClasses.Impianto:
                case EraclitoClasses.Acquedotto:
                    return "NM_NOME";
                case EraclitoClasses.Misuratore:
                    return "TAG_TLC_MIS";
                case EraclitoClasses.Sorgente:
                default:
                    return "NM_U_ID";
            }
        }

        /// <summary>
        /// Metodo per la creazione di un menù contestuale
        /// </summary>
        private void CreateContextMenu()
        {
            var contextMenu = new ContextMenuStrip();
            grid.ContextMenuStrip = contextMenu;
            contextMenu.Opening += ContextMenu_Opening;
        }

        /// <summary>
        /// Metodo chiamato poco prima di mostrare il menù contestuale per la scelta delle voci di menù
        /// </summary>
        private void ContextMenu_Opening(object? sender, CancelEventArgs e)
        {
            if (sender == null) return;

            var contextMenu = (ContextMenuStrip)sender;
            // Items are rebuilt on every opening because each action captures the row under the
            // mouse at that moment.
            contextMenu.Items.Clear();

            var view = (DevExpress.XtraGrid.Views.Grid.GridView)grid.MainView;

            // The menu opens at the mouse, so the hit test uses the current cursor position in
            // grid coordinates.
            Point point = grid.PointToClient(Control.MousePosition);
            GridHitInfo? hit = view.CalcHitInfo(point);
            // Opening on headers, the filter row or empty space is cancelled, so the menu appears
            // only over a data cell.
            if (!hit.InRowCell)
            {
                e.Cancel = true;
                return;
            }

            DataRow? dataRow = view.GetDataRow(hit.RowHandle);
            if (dataRow == null)
            {
                e.Cancel = true;
                return;
            }

            // Each lambda keeps the DataRow found here, so the action applies to the row under the
            // cursor even if another row is focused.
            contextMenu.Items.Add("Aggiungi canale", null, (s, args) => AggiungiCanale_Click(dataRow));
            contextMenu.Items.Add("Duplica misuratore", null, (s, args) => DuplicaMisuratore_Click(dataRow));
            contextMenu.Items.Add("Rimuovi misuratore", null, (s, args) => EliminaMisuratore_Click(dataRow));
            // "Rimuovi canale" is offered only for channels after the first and runs the same row
            // deletion as "Rimuovi misuratore".
            if (!IsNullOrEmpty(dataRow["canale"]) && (Int32)dataRow["canale"] > 1)
            {
                contextMenu.Items.Add("Rimuovi canale", null, (s, args) => EliminaMisuratore_Click(dataRow));
            }
        }

        /// <summary>
        /// Metodo per verificare se il valore di una cella è null o DBNull.Value
        /// </summary>
        private static bool IsNullOrEmpty(object? value)
        {
            // DBNull.Value is a single shared instance, so a reference comparison detects it; only
            // null and DBNull count as empty.
            return value == null || value == DBNull.Value;
        }

        /// <summary>
        /// Recupera la riga attualmente selezionata in griglia
        /// </summary>
        private DataRow? GetSelectedDataRow()
        {
            if (grid.MainView == null) return null;
            var view = (DevExpress.XtraGrid.Views.Grid.GridView)grid.MainView;
            int[] rows = view.GetSelectedRows();
            // Returns a row only when exactly one is selected; with multi-select turned off that
            // is the focused data row, and null otherwise.
            return rows.Length == 1 ? view.GetDataRow(rows[0]) : null;
        }

        /// <summary>
        /// Verifica se il campo è un NM_UID valido e ne estrae CLASSE e chiave
        /// </summary>
        private static bool TryParseNMUID(string raw, out string clsd, out string key)
        {
            // Both outputs are set to empty first so they are defined whichever return is taken.
            clsd = key = string.Empty;
            int p = raw.IndexOf('!');
            // Splits at the first '!', and both parts must be non-empty: "X!7" gives "X" and "7",
            // while "!7", "X!" and a text without '!' all return false.
            if (p <= 0 || p == raw.Length - 1) return false;
            clsd = raw.Substring(0, p);
            key = raw.Substring(p + 1);
            return true;
        }

        /// <summary>
        /// Navigates to the entity in the selected row based on the column name.
        /// </summary>
        /// <param name="columnName">The name of the column to navigate to (e.g., "acquedotto", "distretto").</param>
        /// <param name="highlight">Whether to highlight the entity after navigation.</param>
        private void NavigateToEntity(string columnName, bool highlight)
        {
            // Reads the selected row rather than the editor that was clicked, and does nothing
            // when the cell is empty.
            var dataRow = GetSelectedDataRow();
            if (dataRow == null || IsNullOrEmpty(dataRow[columnName]))
            {
                return;
            }

            // Values that do not split into two parts are ignored, so no callback is made.
            if (!TryParseNMUID(dataRow[columnName].ToString() ?? string.Empty, out var clsd, out var key))
            {
                return;
            }

            // The second argument is what NavigaCallback receives as its first parameter; all
            // callers pass true except the supply-line column.
            NavigaCallback?.Invoke(clsd, key, highlight);
        }

        /// <summary>
        /// Metodo chiamato quando si preme il pulsnate di salvataggio
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!SaveConfigToTable())
            {
                MessageBox.Show("Si è verificato un errore durante il salvataggio della configurazione.");
                return;
            }

            MessageBox.Show("Configurazione salvata correttamente.");

            // The selection handler is detached while the selector is reloaded, so reloading
            // neither asks about changes nor reloads the grid. After a first save the reload no
            // longer contains the -1 placeholder, and the new id from currentConfigId is selected.
            cbConfigSelection.SelectedIndexChanged -= cbConfigSelection_SelectedIndexChanged;
            PopulateConfigSelector();
            cbConfigSelection.SelectedValue = currentConfigId;
            cbConfigSelection.SelectedIndexChanged += cbConfigSelection_SelectedIndexChanged;
        }

        /// <summary>
        /// Chiede il consenso dell'utente per salvare le modifiche alla configurazione corrente
        /// </summary>
        /// <returns>true se il consenso è stato dato, false altrimenti</returns>
        private bool ConfirmConfigurationChange()
        {
            // Yes saves and goes on, No goes on and lets the caller discard the edits, and Cancel
            // stops. Only a successful save or No return true.
            var res = MessageBox.Show("Ci sono modifiche non salvate. Vuoi salvarle prima di caricare un'altra configurazione?", "Modifiche non salvate", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
            if (res == DialogResult.Yes)
            {
                if (!SaveConfigToTable())
                {
                    MessageBox.Show("Si è verificato un errore durante il salvataggio della configurazione.");
                    // After a failed save or Cancel the combo is put back on the configuration
                    // still shown, with the handler detached so that restoring it does not start
                    // another load.
                    cbConfigSelection.SelectedIndexChanged -= cbConfigSelection_SelectedIndexChanged;
                    cbConfigSelection.SelectedValue = currentConfigId;
                    cbConfigSelection.SelectedIndexChanged += cbConfigSelection_SelectedIndexChanged;

                    return false;
                }

                MessageBox.Show("Configurazione salvata correttamente.");
            }
            else if (res == DialogResult.Cancel)
            {
                cbConfigSelection.SelectedIndexChanged -= cbConfigSelection_SelectedIndexChanged;
                cbConfigSelection.SelectedValue = currentConfigId;
                cbConfigSelection.SelectedIndexChanged += cbConfigSelection_SelectedIndexChanged;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Metodo chiamato quando si preme il pulsnate per la creazione di una nuova configurazione
        /// </summary>
        private void btnNew_Click(object sender, EventArgs e)
        {
            if (unsavedChanges && !ConfirmConfigurationChange())
            {
                return;
            }

            if (cbConfigSelection.DataSource == null)
            {
                return;
            }

            // Only one unsaved (-1) entry is allowed in the list; if one already exists it is
            // reused instead of adding another.
            DataTable dt = (DataTable)cbConfigSelection.DataSource;
            // The added row sets only id and name, so its date columns hold DBNull; the -1 branch
            // of the selection handler does not read them.
            if (dt.Select("id = -1").Length == 0)
            {
                dt.Rows.Add(-1, "Nuova configurazione");
            }
            else
            {
                MessageBox.Show("Esiste già una configurazione non salvata.");
            }

            // Changing the selected value can raise SelectedIndexChanged, whose -1 branch resets
            // the dates and the "currently valid" box.
            cbConfigSelection.SelectedValue = -1;
            PopulateViewFromClasses(keepCurrentData: false);
        }

        /// <summary>
        /// Metodo chiamato quando si preme il pulsnate per la copia di una configurazione
        /// </summary>
        private void btnCopy_Click(object sender, EventArgs e)
        {
            if (unsavedChanges && !ConfirmConfigurationChange())
            {
                return;
            }

            if (cbConfigSelection.DataSource == null)
            {
                return;
            }

            DataTable dt = (DataTable)cbConfigSelection.DataSource;
            if (dt.Select("id = -1").Length == 0)
            {
                dt.Rows.Add(-1, "Nuova configurazione");
            }
            else
            {
                MessageBox.Show("Esiste già una configurazione non salvata.");
            }

            // Loads the rows of the configuration still selected in the combo, which is the source
            // of the copy, before the combo is switched to -1.
            PopulateViewFromTable();
            // Switched with the handler detached so the copied rows are not replaced by a rebuild
            // from the classes; currentConfigId -1 makes the next save insert a new header.
            cbConfigSelection.SelectedIndexChanged -= cbConfigSelection_SelectedIndexChanged;
            cbConfigSelection.SelectedValue = -1;
            currentConfigId = -1;
            cbConfigSelection.SelectedIndexChanged += cbConfigSelection_SelectedIndexChanged;
            // The name shown is the source's, so the copy gets a suffix; the dates keep the
            // source's values until edited.
            txtConfigName.Text += " - Copia";

            // Setting id_config to -1 on rows loaded as Unchanged marks them Modified, so the copy
            // counts as unsaved until it is saved.
            dt = (DataTable)grid.DataSource;
            dt.AsEnumerable().Where((DataRow row) => row.RowState != DataRowState.Deleted).ForEach((DataRow row) =>
            {
                row["id_config"] = -1;
            });
        }

        /// <summary>
        /// Metodo chiamato quando si preme il pulsnate di caricamento dei misuratori mancanti nei dati di configurazione
        /// </summary>
        private void btnLoadMissingMis_Click(object sender, EventArgs e)
        {
            PopulateViewFromClasses(keepCurrentData: true);
        }

        /// <summary>
        /// Metodo chiamato quando si preme il pulsnate di help relativo all'interfaccia
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            int helpError = new CpHelp(new Form()).ShowHelp(WaterBalanceUtils.WaterBalance_FileName, WaterBalanceUtils.WaterBalance_Interfaccia);
            if (helpError < 0)
            {
                MessageBox.Show(@$"Pagina di aiuto non trovata: {WaterBalanceUtils.WaterBalance_FileName}", "Attenzione", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Metodo chiamato quando viene cliccata la voce di menu per l'aggiunta di un canale in griglia
        /// </summary>
        private void AggiungiCanale_Click(DataRow dataRow)
        {
            if (dataRow == null) return;
            if (grid.DataSource is not DataTable dataTable) return;

            // Rows.Add() with no arguments appends a row with the column defaults, whose values
            // are then overwritten with a copy of the source row.
            DataRow newRow = dataTable.Rows.Add();
            // Cloning the array copies the object references, so the new row starts with the same
            // values as the source row.
            newRow.ItemArray = (object[])dataRow.ItemArray.Clone();
            newRow["id"] = -1;
            newRow["validato"] = false;

            // Single quotes are doubled because the code is put inside a quoted DataTable filter
            // expression.
            string misuratore = dataRow["misuratore"]?.ToString()?.Replace("'", "''") ?? string.Empty;
            // The new channel follows the highest channel for the same meter code: with channels 1
            // and 2 present the new row gets 3.
            Int32 maxCanale = (Int32)dataTable.Compute("MAX(canale)", $"misuratore = '{misuratore}'");
            newRow["canale"] = maxCanale + 1;
        }

        /// <summary>
        /// Metodo chiamato quando viene cliccata la voce di menù per la duplicazione di un misuratore
        /// </summary>
        private void DuplicaMisuratore_Click(DataRow dataRow)
        {
            if (dataRow == null) return;
            if (grid.DataSource == null) return;

            // Unlike a new channel, the duplicate keeps the source's channel number; only id and
            // the validated flag are reset.
            DataRow newRow = ((DataTable)grid.DataSource).Rows.Add();
            newRow.ItemArray = (object[])dataRow.ItemArray.Clone();
            newRow["id"] = -1;
            newRow["validato"] = false;
        }

        /// <summary>
        /// Metodo chiamato quando viene cliccata la voce di menù per la eliminazione di un misuratore
        /// </summary>
        private void EliminaMisuratore_Click(DataRow dataRow)
        {
            if (dataRow == null) return;
            if (grid.DataSource == null) return;
            DataTable dataTable = (DataTable)grid.DataSource;
            // Delete removes a row added since the last AcceptChanges at once and marks any other
            // row Deleted; Deleted rows are skipped by the save checks and removed from the
            // database by the delete-then-copy in SaveConfigToTable.
            dataRow.Delete();
        }

        /// <summary>
        /// Handles the double-click on the 'acquedotto' column editor.
        /// </summary>
        private void NavigaAcquedotto_DoubleClick(object? sender, EventArgs e)
        {
            // Navigation with highlight on the entity named in the aqueduct cell; the district,
            // plant and source handlers below do the same for their columns.
            NavigateToEntity("acquedotto", true);
        }

        /// <summary>
        /// Handles the double-click on the 'distretto' column editor.
        /// </summary>
        private void NavigaDistretto_DoubleClick(object? sender, EventArgs e)
        {
            NavigateToEntity("distretto", true);
        }

        /// <summary>
        /// Handles the double-click on the 'impianto' column editor.
        /// </summary>
        private void NavigaImpianto_DoubleClick(object? sender, EventArgs e)
        {
            NavigateToEntity("impianto", true);
        }

        /// <summary>
        /// Handles the double-click on the 'sorgente' column editor.
        /// </summary>
        private void NavigaSorgente_DoubleClick(object? sender, EventArgs e)
        {
            NavigateToEntity("sorgente", true);
        }

        /// <summary>
        /// Handles the double-click on the 'misuratore' column editor.
        /// </summary>
        private void NavigaMisuratore_DoubleClick(object? sender, EventArgs e)
        {
            // The meter cell holds the tag, so navigation uses the NM_U_ID looked up when the
            // configuration was loaded.
            NavigateToEntity("nm_u_id_misuratore", true);
        }

        /// <summary>
        /// Handles the double-click on the 'adduzione' column editor.
        /// </summary>
        private void NavigaAdduzione_DoubleClick(object? sender, EventArgs e)
        {
            // The supply line is the only column that navigates without highlight.
            NavigateToEntity("adduzione", false);
        }

        /// <summary>
        /// Metodo chiamato quando viene selezionata una configurazione dal menu a tendina
        /// </summary>
        private void cbConfigSelection_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When the user cancels or a save fails, the confirmation step has already put the
            // combo back on the previous configuration.
            if (unsavedChanges && !ConfirmConfigurationChange())
            {
                return;
            }

            if (cbConfigSelection.SelectedItem == null)
            {
                return;
            }

            DataRowView selectedConfig = (DataRowView)cbConfigSelection.SelectedItem;
            // Updated before the grid is loaded so a later save writes to the configuration now
            // shown.
            currentConfigId = selectedConfig["id"];
            txtConfigName.Text = selectedConfig["nome"].ToString();

            // The unsaved placeholder has no stored rows or dates, so the grid is built from the
            // spatial data and the validity period defaults to today with no end date.
            if ((Int32)selectedConfig["id"] == -1)
            {
                PopulateViewFromClasses(keepCurrentData: false);
                dtpInizioValidita.Value = DateTime.Now;
                cbConfigurazioneValida.Checked = true;
                dtpFineValidita.Value = DateTime.Now;
                return;
            }

            // The stored configuration replaces the grid even if it has no detail rows.
            PopulateViewFromTable();
            txtConfigName.Text = selectedConfig["nome"].ToString();
            dtpInizioValidita.Value = (DateTime)selectedConfig["data_inizio"];

            object dataFine = selectedConfig["data_fine"];
            // A NULL end date in the header means the configuration is currently valid; the date
            // picker keeps its previous value in that case and is disabled by the check-box
            // handler.
            cbConfigurazioneValida.Checked = IsNullOrEmpty(dataFine);
            if (!IsNullOrEmpty(dataFine))
            {
                dtpFineValidita.Value = (DateTime)dataFine;
            }
        }

        /// <summary>
        /// Metodo chiamato poco prima dell'apertura dell'editor di una colonna
        /// </summary>
        private void BandedGridView_ShowingEditor(object? sender, CancelEventArgs e)
        {
            if (sender == null) return;
            var view = (BandedGridView)sender;

            // Each in/out flag can be edited only while its asset column (aqueduct, district,
            // plant or supply line) has a value; RowCellStyle greys the same cells, so the two
            // lists must match.
            switch (view.FocusedColumn.FieldName)
            {
                case "acquedotto_in":
                case "acquedotto_out":
                    if (IsNullOrEmpty(view.GetFocusedRowCellValue("acquedotto")))
                    {
                        e.Cancel = true;
                    }
                    break;
                case "distretto_out":
                case "distretto_in":
                    if (IsNullOrEmpty(view.GetFocusedRowCellValue("distretto")))
                    {
                        e.Cancel = true;
                    }
                    break;
                case "impianto_out":
                case "impianto_in":
                case "impianto_stoccato":
                case "impianto_scarico":
                    if (IsNullOrEmpty(view.GetFocusedRowCellValue("impianto")))
                    {
                        e.Cancel = true;
                    }
                    break;
                case "adduzione_out":
                case "adduzione_in":
                    if (IsNullOrEmpty(view.GetFocusedRowCellValue("adduzione")))
                    {
                        e.Cancel = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Metodo chiamato poco prima di mostrare la cella in griglia
        /// </summary>
        private void BandedGridView_RowCellStyle(object? sender, RowCellStyleEventArgs e)
        {
            if (sender == null) return;
            var view = (BandedGridView)sender;

            // Negative handles belong to non-data rows such as the auto-filter row, which are left
            // with their default look.
            if (e.RowHandle < 0)
            {
                return;
            }

            // Greys the flag cells whose asset column is empty, with the same column groups that
            // ShowingEditor locks.
            switch (e.Column.FieldName)
            {
                case "acquedotto_in":
                case "acquedotto_out":
                    if (IsNullOrEmpty(view.GetRowCellValue(e.RowHandle, "acquedotto")))
                    {
                        e.Appearance.BackColor = SystemColors.ControlDark;
                        e.Appearance.ForeColor = SystemColors.GrayText;
                    }
                    break;
                case "distretto_out":
                case "distretto_in":
                    if (IsNullOrEmpty(view.GetRowCellValue(e.RowHandle, "distretto")))
                    {
                        e.Appearance.BackColor = SystemColors.ControlDark;
                        e.Appearance.ForeColor = SystemColors.GrayText;
                    }
                    break;
                case "impianto_out":
                case "impianto_in":
                case "impianto_stoccato":
                case "impianto_scarico":
                    if (IsNullOrEmpty(view.GetRowCellValue(e.RowHandle, "impianto")))
                    {
                        e.Appearance.BackColor = SystemColors.ControlDark;
                        e.Appearance.ForeColor = SystemColors.GrayText;
                    }
                    break;
                case "adduzione_out":
                case "adduzione_in":
                    if (IsNullOrEmpty(view.GetRowCellValue(e.RowHandle, "adduzione")))
                    {
                        e.Appearance.BackColor = SystemColors.ControlDark;
                        e.Appearance.ForeColor = SystemColors.GrayText;
                    }
                    break;
                default:
                    break;
            }


        }

        /// <summary>
        /// Metodo chiamato poco prima della chiusura della finestra di dialogo principale
        /// </summary>
        private void WaterBalanceConfigDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel keeps the dialog open, No closes and drops the edits, and Yes closes only
            // after a successful save.
            if (unsavedChanges)
            {
                var res = MessageBox.Show("Ci sono modifiche non salvate. Vuoi salvarle prima di chiudere?", "Modifiche non salvate", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                if (res == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (res == DialogResult.Yes)
                {
                    if (!SaveConfigToTable())
                    {
                        MessageBox.Show("Si è verificato un errore durante il salvataggio della configurazione.");
                        e.Cancel = true;
                        return;
                    }

                    MessageBox.Show("Configurazione salvata correttamente.");
                }
            }
        }

        /// <summary>
        /// Metodo chiamato quando il valore del spunta del checkbox cbConfigurazioneValida viene modificato
        /// </summary>
        private void cbConfigurazioneValida_CheckedChanged(object sender, EventArgs e)
        {
            bool isValida = cbConfigurazioneValida.Checked;
            // A checked box means no end date: the picker is disabled and saves store NULL as
            // data_fine.
            dtpFineValidita.Enabled = !isValida;
        }

        /// <summary>
        /// Libera le risorse utilizzate dalla finestra.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer container; the grid itself sits in the controls of the content
            // panel.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Codice generato dalla finestra di progettazione

        /// <summary>
        /// Designer fields; handlers for the buttons, the combo, the check box and form closing are
        /// wired up in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Button btnSave;
        private Button btnNew;
        private ComboBox cbConfigSelection;
        private Label lblSelezionaConfig;
        private TextBox txtConfigName;
        private ToolStripContainer tscContent;
        private Button btnHelp;
        private Button btnLoadMissingMis;
        private DateTimePicker dtpInizioValidita;
        private DateTimePicker dtpFineValidita;
        private CheckBox cbConfigurazioneValida;
        private Label lblNome;
        private Button btnCopy;
        private Label lblDataInizio;
        private Label lblDataFine;

        /// <summary>
        /// Builds the header controls and the ToolStripContainer whose content panel later receives
        /// the grid in CreateGridView; it must run before any method that reads these controls.
        /// </summary>
        private void InitializeComponent()
        {
            btnSave = new Button();
            btnNew = new Button();
            cbConfigSelection = new ComboBox();
            lblSelezionaConfig = new Label();
            txtConfigName = new TextBox();
            tscContent = new ToolStripContainer();
            btnHelp = new Button();
            btnLoadMissingMis = new Button();
            dtpInizioValidita = new DateTimePicker();
            dtpFineValidita = new DateTimePicker();
            cbConfigurazioneValida = new CheckBox();
            lblNome = new Label();
            btnCopy = new Button();
            lblDataInizio = new Label();
            lblDataFine = new Label();
            tscContent.SuspendLayout();
            SuspendLayout();
            // 
            // btnSave
            // 
            btnSave.Location = new Point(13, 39);
            btnSave.Margin = new Padding(4, 3, 4, 3);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(75, 22);
            btnSave.TabIndex = 0;
            btnSave.Text = "Salva";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += btnSave_Click;
            // 
            // btnNew
            // 
            btnNew.Location = new Point(96, 39);
            btnNew.Margin = new Padding(4, 3, 4, 3);
            btnNew.Name = "btnNew";
            btnNew.Size = new Size(75, 22);
            btnNew.TabIndex = 1;
            btnNew.Text = "Nuova";
            btnNew.UseVisualStyleBackColor = true;
            btnNew.Click += btnNew_Click;
            // 
            // cbConfigSelection
            // 
            cbConfigSelection.DropDownStyle = ComboBoxStyle.DropDownList;
            cbConfigSelection.FormattingEnabled = true;
            cbConfigSelection.Location = new Point(156, 10);
            cbConfigSelection.Margin = new Padding(4, 3, 4, 3);
            cbConfigSelection.Name = "cbConfigSelection";
            cbConfigSelection.Size = new Size(218, 23);
            cbConfigSelection.TabIndex = 2;
            cbConfigSelection.SelectedIndexChanged += cbConfigSelection_SelectedIndexChanged;
            // 
            // lblSelezionaConfig
            // 
            lblSelezionaConfig.AutoSize = true;
            lblSelezionaConfig.Location = new Point(12, 13);
            lblSelezionaConfig.Margin = new Padding(4, 0, 4, 0);
            lblSelezionaConfig.Name = "lblSelezionaConfig";
            lblSelezionaConfig.Size = new Size(138, 15);
            lblSelezionaConfig.TabIndex = 3;
            lblSelezionaConfig.Text = "Seleziona configurazione";
            // 
            // txtConfigName
            // 
            txtConfigName.Location = new Point(428, 10);
            txtConfigName.Margin = new Padding(4, 3, 4, 3);
            txtConfigName.Name = "txtConfigName";
            txtConfigName.Size = new Size(218, 23);
            txtConfigName.TabIndex = 4;
            // 
            // tscContent
            // 
            tscContent.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tscContent.ContentPanel.Margin = new Padding(5, 3, 5, 3);
            tscContent.ContentPanel.Size = new Size(1359, 586);
            tscContent.Location = new Point(2, 67);
            tscContent.Margin = new Padding(5, 3, 5, 3);
            tscContent.Name = "tscContent";
            tscContent.Size = new Size(1359, 611);
            tscContent.TabIndex = 5;
            tscContent.Text = "toolStripContainer1";
            // 
            // btnHelp
            // 
            btnHelp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnHelp.Location = new Point(449, 39);
            btnHelp.Margin = new Padding(4, 3, 4, 3);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new Size(75, 22);
            btnHelp.TabIndex = 6;
            btnHelp.Text = "?";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // btnLoadMissingMis
            // 
            btnLoadMissingMis.Location = new Point(262, 39);
            btnLoadMissingMis.Margin = new Padding(4, 3, 4, 3);
            btnLoadMissingMis.Name = "btnLoadMissingMis";
            btnLoadMissingMis.Size = new Size(179, 22);
            btnLoadMissingMis.TabIndex = 7;
            btnLoadMissingMis.Text = "Carica misuratori mancanti";
            btnLoadMissingMis.UseVisualStyleBackColor = true;
            btnLoadMissingMis.Click += btnLoadMissingMis_Click;
            // 
            // dtpInizioValidita
            // 
            dtpInizioValidita.Format = DateTimePickerFormat.Short;
            dtpInizioValidita.Location = new Point(762, 10);
            dtpInizioValidita.Name = "dtpInizioValidita";
            dtpInizioValidita.Size = new Size(97, 23);
            dtpInizioValidita.TabIndex = 8;
            // 
            // dtpFineValidita
            // 
            dtpFineValidita.Format = DateTimePickerFormat.Short;
            dtpFineValidita.Location = new Point(970, 10);
            dtpFineValidita.Name = "dtpFineValidita";
            dtpFineValidita.Size = new Size(97, 23);
            dtpFineValidita.TabIndex = 9;
            // 
            // cbConfigurazioneValida
            // 
            cbConfigurazioneValida.AutoSize = true;
            cbConfigurazioneValida.Location = new Point(1073, 13);
            cbConfigurazioneValida.Name = "cbConfigurazioneValida";
            cbConfigurazioneValida.Size = new Size(126, 19);
            cbConfigurazioneValida.TabIndex = 10;
            cbConfigurazioneValida.Text = "Attualmente Valida";
            cbConfigurazioneValida.UseVisualStyleBackColor = true;
            cbConfigurazioneValida.CheckedChanged += cbConfigurazioneValida_CheckedChanged;
            // 
            // lblNome
            // 
            lblNome.AutoSize = true;
            lblNome.Location = new Point(381, 13);
            lblNome.Name = "lblNome";
            lblNome.Size = new Size(40, 15);
            lblNome.TabIndex = 11;
            lblNome.Text = "Nome";
            // 
            // btnCopy
            // 
            btnCopy.Location = new Point(179, 39);
            btnCopy.Margin = new Padding(4, 3, 4, 3);
            btnCopy.Name = "btnCopy";
            btnCopy.Size = new Size(75, 22);
            btnCopy.TabIndex = 12;
            btnCopy.Text = "Copia";
            btnCopy.UseVisualStyleBackColor = true;
            btnCopy.Click += btnCopy_Click;
            // 
            // lblDataInizio
            // 
            lblDataInizio.AutoSize = true;
            lblDataInizio.Location = new Point(653, 13);
            lblDataInizio.Name = "lblDataInizio";
            lblDataInizio.Size = new Size(103, 15);
            lblDataInizio.TabIndex = 13;
            lblDataInizio.Text = "Data inizio validità";
            // 
            // lblDataFine
            // 
            lblDataFine.AutoSize = true;
            lblDataFine.Location = new Point(869, 14);
            lblDataFine.Name = "lblDataFine";
            lblDataFine.Size = new Size(95, 15);
            lblDataFine.TabIndex = 14;
            lblDataFine.Text = "Data fine validità";
            // 
            // WaterBalanceConfigDlg
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(1364, 681);
            Controls.Add(lblDataFine);
            Controls.Add(lblDataInizio);
            Controls.Add(btnCopy);
            Controls.Add(lblNome);
            Controls.Add(cbConfigurazioneValida);
            Controls.Add(dtpFineValidita);
            Controls.Add(dtpInizioValidita);
            Controls.Add(btnLoadMissingMis);
            Controls.Add(btnHelp);
            Controls.Add(tscContent);
            Controls.Add(txtConfigName);
            Controls.Add(lblSelezionaConfig);
            Controls.Add(cbConfigSelection);
            Controls.Add(btnNew);
            Controls.Add(btnSave);
            Margin = new Padding(4, 3, 4, 3);
            Name = "WaterBalanceConfigDlg";
            Text = "WaterBalance Config";
            FormClosing += WaterBalanceConfigDlg_FormClosing;
            tscContent.ResumeLayout(false);
            tscContent.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
