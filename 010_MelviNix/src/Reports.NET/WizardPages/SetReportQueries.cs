/*
 * Lets the user edit one master query and any number of detail queries for a report, each detail
 * linked to another query through matching comma-separated field lists. Init builds the list view
 * from the report's EVTAFENReportQueries stored in m_Context. Selecting a row loads that query
 * into the editing controls and sets which controls are shown. SaveQuery checks the edited fields
 * and writes them back to the matching EVTAFENReportQuery. ValidateData saves pending edits before
 * the whole set is validated, and SetControlsStatus applies the read-only lock on top of the
 * master or detail layout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Extensions;
using TelneVia;

namespace MelviNix.WizardPages
{
    public partial class SetReportQueries : WizardPage
    {
        /// <summary>
        /// Identifier of the report whose queries are edited; -1 marks a report not yet saved.
        /// </summary>
        int m_ReportId;
        bool m_NewReport;
        public bool m_ReadOnly;

        /// <summary>
        /// Name of the selected row at the moment it was selected, so SaveQuery can tell a rename
        /// (text box differs from it) from an edit of the same query.
        /// </summary>
        string m_DetailInitialName;
        /// <summary>
        /// A ReportId of -1, the default, makes the page treat the report as new; ReadOnly later
        /// makes SetControlsStatus lock every editor and button.
        /// </summary>
        public SetReportQueries(int ReportId = -1, bool ReadOnly = false)
        {
            InitializeComponent();
            m_NewReport = ReportId == -1;
            m_ReportId = ReportId;
            m_ReadOnly = ReadOnly;
        }

        /// <summary>
        /// Rebuilds the queries object on every call, so anything edited earlier is replaced by
        /// what the EVTAFENReportQueries constructor loads for m_ReportId.
        /// </summary>
        public override void Init()
        {
            InitLangMessages();

            // Crea un nuovo EVTAFENReportQueries
            m_Context._ReportQueries = new EVTAFENReportQueries(m_App, m_ReportId);

            // A new report starts with only a "_Master" row, which has no linked-query or field
            // columns; an existing report gets one row per query, in enumeration order.
            if (m_NewReport)
            {
                ListViewItem masterItem = new ListViewItem("_Master");
                lvQuerySelector.Items.Add(masterItem);
            }
            else
            {
                foreach (EVTAFENReportQuery query in m_Context._ReportQueries)
                {
                    var listViewItem = LVItemFromEVTAFENReportQuery(query);
                    lvQuerySelector.Items.Add(listViewItem);
                }
            }

            // Seleziona il master
            lvQuerySelector.Items[0].Selected = true;

            // Forza l'esecuzione del resize per la list view
            Width = Width;

        }

        /// <summary>
        /// Column headers are addressed by index 0 to 3, so this order must match the designer's
        /// column order; the query label keeps the fixed text "Query".
        /// </summary>
        private void InitLangMessages()
        {
            lblDataSourceName.Text = m_Localizer["Nome_fonte_dati"];
            lblLinkedTo.Text = m_Localizer["Query_collegata"];
            lblFromField.Text = m_Localizer["Da_campo"];
            lblToField.Text = m_Localizer["A_campo"];
            lvQuerySelector.Columns[0].Text = m_Localizer["Nome_fonte_dati"];
            lvQuerySelector.Columns[1].Text = m_Localizer["Query_collegata"];
            lvQuerySelector.Columns[2].Text = m_Localizer["Da_campo"];
            lvQuerySelector.Columns[3].Text = m_Localizer["A_campo"];
            btnAddQuery.Text = m_Localizer["Aggiungi_query"];
            btnRemoveQuery.Text = m_Localizer["Rimuovi_query"];
            btnCheckQuery.Text = m_Localizer["Controlla_query"];
            btnSaveQuery.Text = m_Localizer["Salva_query"];
            lblQuery.Text = "Query";
        }

        /// <summary>
        /// Called by the wizard to accept the page; returns false with sErrMsg filled when the
        /// query set fails IsValid.
        /// </summary>
        public override bool ValidateData(ref string sErrMsg)
        {
            // Writes the selected row's pending edits first, so they take part in validation; if
            // SaveQuery rejects them with a message, validation still runs on the values stored
            // before.
            SaveQuery();

            m_Context._Standard = false;
            m_Context._Codice = string.Empty;

            // Controlla se ci sono query con problemi
            if (!m_Context._ReportQueries.IsValid())
            {
                sErrMsg = m_Localizer["Campi_query_errati_o_mancanti_msg"];
                return false;
            }
            return true;
        }
        /// <summary>
        /// Splits the list view width evenly over the four columns with integer division, for
        /// example 818 / 4 - 5 = 199 pixels each.
        /// </summary>
        private void SetReportQueries_SizeChanged(object sender, EventArgs e)
        {
            foreach (ColumnHeader column in lvQuerySelector.Columns)
            {
                column.Width = lvQuerySelector.Width / 4 - 5;
            }
        }

        /// <summary>
        /// Fires with no selection while the selection moves between rows (for example during
        /// btnAddQuery_Click), and that case is ignored.
        /// </summary>
        private void lvQuerySelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvQuerySelector.SelectedItems.Count == 0)
                return;

            ListViewItem lviItem = lvQuerySelector.SelectedItems[0];
            // The row text here is the name saved before any edit in the text box, which SaveQuery
            // compares against.
            this.m_DetailInitialName = lviItem.SubItems[0].Text;

            // The master path empties the combo box and returns early, so it does its own
            // ResumeLayout and SetControlsStatus instead of reaching the shared ones at the end.
            if (lviItem.SubItems[0].Text == "_Master")
            {
                txtDataSourceName.Text = lviItem.SubItems[0].Text;
                txtFromField.Text = string.Empty;
                txtToField.Text = string.Empty;
                txtQuery.Text = m_Context._ReportQueries._Master.Query;

                cbLinkedTo.SuspendLayout();
                cbLinkedTo.Items.Clear();
                cbLinkedTo.ResumeLayout();
                SetControlsStatus(ReportQueriesControlStatus.Master);
                return;
            }
            else
            {
                // Trova il dettaglio selezionato
                var currentDetail =
                    m_Context._ReportQueries._Details.Find(d => d.Name == lvQuerySelector.SelectedItems[0].Text);

                // Popola i campi delle query di tipo dettaglio con quelli esistenti.
                txtDataSourceName.Text = currentDetail.Name;
                // The detail is found by the row text, so the row and the entry in _Details must
                // always carry the same name; UpdateDetailLVItem keeps them equal after a save.
                txtFromField.Text = currentDetail.FromField;
                txtToField.Text = currentDetail.ToField;
                txtQuery.Text = currentDetail.Query;
                
                // Aggiorna la combo box con tutti i nomi dei dettagli
                cbLinkedTo.SuspendLayout();
                cbLinkedTo.Items.Clear();
                cbLinkedTo.Items.Add("_Master");
                // The combo box lists "_Master" first and then every other detail, never the
                // current one. Setting its selection below fires cbLinkedTo_SelectedIndexChanged,
                // which reads txtDataSourceName, so the text boxes must be filled before it. A
                // LinkedTo value not in the list falls back to index 0, "_Master".
                foreach (EVTAFENReportQuery detail in m_Context._ReportQueries._Details
                    .Where(detail => detail.Name != currentDetail.Name))
                {
                    cbLinkedTo.Items.Add(detail.Name);
                }

                // Seleziona a quale query Ã¨ linkato il dettaglio corrente
                if (cbLinkedTo.Items.Contains(currentDetail.LinkedTo))
                    cbLinkedTo.SelectedItem = currentDetail.LinkedTo;
                else
                    cbLinkedTo.SelectedIndex = 0;
            }

            // Reached only on the detail path; the master path has already returned.
            cbLinkedTo.ResumeLayout();
            SetControlsStatus(ReportQueriesControlStatus.Detail);
        }

        /// <summary>
        /// Deselecting all rows first makes the final selection fire SelectedIndexChanged for the
        /// new row. The detail is added to _Details before that selection, so the handler's Find
        /// succeeds.
        /// </summary>
        private void btnAddQuery_Click(object sender, EventArgs e)
        {
            // Deseleziona tutti gli item della list view
            lvQuerySelector.Items.Cast<ListViewItem>().ForEach(lvItem =>
            {
                lvItem.Selected = false;
            });

            // Aggiunge un nuovo dettaglio
            int detailNumber = lvQuerySelector.Items.Count;
            // Numbering starts at the row count and moves up until the name is free in both the
            // list view and _Details. Example: rows "_Master" and "_Detail_2" give count 2,
            // "_Detail_2" is taken, so the new row becomes "_Detail_3".
            while (lvQuerySelector.Items.Cast<ListViewItem>().Any(lvItem => lvItem.Text == "_Detail_" + detailNumber) ||
                   m_Context._ReportQueries._Details.Any(d => d.Name == "_Detail_" + detailNumber))
                detailNumber++;
            ListViewItem newItem = new ListViewItem("_Detail_" + detailNumber);
            // The row shows "_Master" in the linked-query column, matching the combo box fallback
            // to index 0 when the row is loaded.
            newItem.SubItems.Add("_Master");
            lvQuerySelector.Items.Add(newItem);

            // Aggiunge la nuova query all'oggetto EVTAFENReportQueries
            m_Context._ReportQueries._Details.Add(new EVTAFENReportQuery(m_App, m_Context._ReportQueries, m_ReportId, newItem.SubItems[0].Text, "", -1));

            // Attiva gli oggetti inerenti i dettagli
            SetControlsStatus(ReportQueriesControlStatus.Detail);

            // Seleziona il nuovo item
            lvQuerySelector.Items[lvQuerySelector.Items.Count - 1].Selected = true;
        }

        /// <summary>
        /// The master row can't be removed, and neither can a detail that other queries depend on,
        /// whose names IsDependencyOfAny returns for the message.
        /// </summary>
        private void btnRemoveQuery_Click(object sender, EventArgs e)
        {
            if (lvQuerySelector.SelectedItems.Count == 0)
                return;

            ListViewItem lvi = lvQuerySelector.SelectedItems[0];

            if (lvi.Text == "_Master")
            {
                MessageBox.Show(m_Localizer["Impossibile_eliminare_Master_msg"]);
            }
            else
            {
                // Ricava l'oggetto EVTAFENReportQuery corrisppondente al dettaglio selezionato
                var detail =
                    m_Context._ReportQueries._Details.Find(d => d.Name == lvQuerySelector.SelectedItems[0].Text);

                (bool dependent, string allDependents) = detail.IsDependencyOfAny();

                if (dependent)
                {
                    // In caso di dipendenza fra query non permette l'eliminazione.
                    MessageBox.Show(string.Format(m_Localizer["Impossibile_eliminare_query_con_dipendenze_msg"], allDependents));
                }
                else
                {
                    // Marca il dettaglio come da cancellare
                    var index = lvQuerySelector.SelectedIndices[0] - 1;
                    // The index taken above is computed before the row is removed: removing the
                    // row at position 2 selects the row now at position 1. The query is only
                    // marked through MarkForDeletion, and its row leaves the list view.
                    m_Context._ReportQueries.MarkForDeletion(detail.Name);

                    // Rimuove il dettaglio dalla lista dei dettagli
                    lvQuerySelector.Items.Remove(lvi);

                    // Seleziona il dettaglio precedente
                    lvQuerySelector.Items[index].Selected = true;
                }
            }
        }

        /// <summary>
        /// Tests the text currently in the query box, not the saved query, after a non-empty check
        /// and a Yes/No confirmation.
        /// </summary>
        private void btnCheckQuery_Click(object sender, EventArgs e)
        {
            // Controlla che sia stata selezione una query e che il tstbox del testo della query non sia
            // vuoto
            if (lvQuerySelector.SelectedItems.Count == 0 || string.IsNullOrWhiteSpace(txtQuery.Text))
            {
                MessageBox.Show("Selezionare una query non vuota.", "Selezione",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (MessageBox.Show(m_Localizer["q_conferma_verifica_query"], m_Localizer["Conferma"], MessageBoxButtons.YesNo) == DialogResult.No)
                return;

            try
            {
                // The query is run through the application's database provider; any exception is
                // caught below and its message shown.
                DataTable queryTable = m_App.DbProvider.GetTableData(txtQuery.Text);

                // Builds a two-column table with one row per returned column, such as ("Id",
                // "Int32"), using the CLR type name of each DataColumn.
                DataTable fields = new DataTable();
                fields.Columns.Add("FieldName", typeof(string));
                fields.Columns.Add("FieldType", typeof(string));
                queryTable.Columns.Cast<DataColumn>().ForEach(column =>
                {
                    fields.Rows.Add(new object[] { column.ColumnName, column.DataType.Name });
                });

                if(MessageBox.Show(m_Localizer["q_mostra_campi_restituiti_query"], m_Localizer["Successo"], MessageBoxButtons.YesNo) == DialogResult.Yes)
                    ShowQueryFields(fields);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(m_Localizer["Errore_verifica_query_msg"], ex.Message));
            }
        }

        /// <summary>
        /// Shows the field table modally in a SimpleGridForm with localized column headers and
        /// title.
        /// </summary>
        public void ShowQueryFields(DataTable fields)
        {
            // Mostra i campi restituiti dalla query selezionata
            SimpleGridForm gridForm = new SimpleGridForm();
            gridForm.AddColumn("FieldName",  m_Localizer["Nome_campo"]);
            gridForm.AddColumn("FieldType", m_Localizer["Tipo_campo"]);
            gridForm.DataSource = fields;
            gridForm.Text = m_Localizer["Campi_disponibili_1"];
            gridForm.ShowDialog(this);
        }
        private void btnSaveQuery_Click(object sender, EventArgs e)
        {
            SaveQuery();
        }

        /// <summary>
        /// Does nothing without a selected row. The master path needs the initial name and the text
        /// box both equal to "_Master" and a non-blank query. Any other case, including a master
        /// with a blank query, needs every detail field filled and a linked query chosen, or it
        /// shows the "all fields" message.
        /// </summary>
        private void SaveQuery()
        {
            if (lvQuerySelector.SelectedItems.Count == 0)
                return;

            ListViewItem lvi = lvQuerySelector.SelectedItems[0];

            if (m_DetailInitialName == "_Master" && txtDataSourceName.Text == "_Master" && !string.IsNullOrWhiteSpace(txtQuery.Text))
            {
                // Aggiorna la query master
                this.m_Context._ReportQueries._Master.Query = txtQuery.Text;
            }
            else if (!string.IsNullOrWhiteSpace(txtQuery.Text) &&
                     !string.IsNullOrWhiteSpace(txtDataSourceName.Text) &&
                     !string.IsNullOrWhiteSpace(txtFromField.Text) &&
                     !string.IsNullOrWhiteSpace(txtToField.Text) &&
                     cbLinkedTo.SelectedIndex != -1)
            {
                // Rejects empty entries in either list: "A,,B" or "A, " splits into a blank part
                // and fails.
                if (txtFromField.Text.Split(',').Any(name => string.IsNullOrWhiteSpace(name)) ||
                    txtToField.Text.Split(',').Any(name => string.IsNullOrWhiteSpace(name)))
                {
                    MessageBox.Show(m_Localizer["msg_campi_separati_da_virgola_non_vuoti"]);
                    return;
                }

                // Both lists must hold the same number of fields, checked by counting commas:
                // "A,B" against "X" gives 1 against 0 and is rejected.
                if (txtFromField.Text.Count(c => c == ',') != txtToField.Text.Count(c => c == ','))
                {
                    MessageBox.Show(m_Localizer["msg_numero_campi_separati_da_virgola_uguali"]);
                    return;
                }

                // The duplicate-name check runs only when the name was changed since the row was
                // selected, so saving an unchanged name never clashes with itself.
                if (this.m_DetailInitialName != txtDataSourceName.Text)
                {

                    // Controlla che non ci siano query con lo stesso nome per cui l'utente non
                    // puÃ² cambiare il nome della query se cosÃ¬ facendo c'Ã¨ un'altra query con lo
                    // stesso nome.
                    if (m_Context._ReportQueries.AlreadyHasName(txtDataSourceName.Text))
                    {
                        MessageBox.Show(m_Localizer["Nome_query_duplicato_msg"]);
                        return;
                    }
                }

                // Trova l'oggetto che contiene le informazioni della query
                var currentDetail =
                    m_Context._ReportQueries._Details.Find(d => d.Name == lvQuerySelector.SelectedItems[0].Text);

                (bool dependent, string allDependents) = currentDetail.IsDependencyOfAny();

                // The detail is still found by its old row text, so a rename is refused when any
                // other query depends on that old name.
                if (currentDetail.Name != txtDataSourceName.Text && dependent)
                {
                    // In caso di dipendenza fra query non permette rinominazioni.
                    MessageBox.Show(string.Format(m_Localizer["Impossibile_rinominare_query_con_dipendenze_msg"], allDependents));
                    return;
                }

                // Values are copied into the detail only after every check has passed, so a
                // rejected save leaves the stored query unchanged.
                currentDetail.Name = txtDataSourceName.Text;
                currentDetail.LinkedTo = cbLinkedTo.SelectedItem.ToString();
                currentDetail.FromField = txtFromField.Text;
                currentDetail.ToField = txtToField.Text;
                currentDetail.Query = txtQuery.Text;

                // Refreshes the row and the initial name, so later lookups by row text and later
                // rename checks use the saved name.
                UpdateDetailLVItem(lvi, currentDetail);
                this.m_DetailInitialName = currentDetail.Name;
            }
            else
            {
                MessageBox.Show(m_Localizer["Query_tutti_campi_compilati_msg"]);
            }
        }

        /// <summary>
        /// Master hides the link and field editors and disables Remove; Detail shows and enables
        /// them. Nothing disables controls instead of hiding them. The read-only block runs after
        /// the switch, so it overrides any status and also disables Add.
        /// </summary>
        private void SetControlsStatus(ReportQueriesControlStatus status)
        {
            SuspendLayout();
            switch (status)
            {
                case ReportQueriesControlStatus.Detail:
                    {
                        txtDataSourceName.Enabled = true;
                        cbLinkedTo.Visible = true;
                        txtFromField.Visible = true;
                        txtToField.Visible = true;
                        this.txtQuery.Enabled = true;
                        lblLinkedTo.Visible = true;
                        lblFromField.Visible = true;
                        lblToField.Visible = true;
                        btnSaveQuery.Enabled = true;
                        btnRemoveQuery.Enabled = true;
                        btnCheckQuery.Enabled = true;
                        break;
                    }
                case ReportQueriesControlStatus.Master:
                    {
                        txtDataSourceName.Enabled = false;
                        cbLinkedTo.Visible = false;
                        txtFromField.Visible = false;
                        txtToField.Visible = false;
                        this.txtQuery.Enabled = true;
                        lblLinkedTo.Visible = false;
                        lblFromField.Visible = false;
                        lblToField.Visible = false;
                        this.btnSaveQuery.Enabled = true;
                        this.btnRemoveQuery.Enabled = false;
                        this.btnCheckQuery.Enabled = true;
                        break;
                    }
                case ReportQueriesControlStatus.Nothing:
                    {
                        txtDataSourceName.Enabled = false;
                        cbLinkedTo.Enabled = false;
                        txtFromField.Enabled = false;
                        txtToField.Enabled = false;
                        txtQuery.Enabled = false;
                        btnSaveQuery.Enabled = false;
                        btnRemoveQuery.Enabled = false;
                        btnCheckQuery.Enabled = false;
                        break;
                    }
            }

            if (m_ReadOnly)
            {
                txtDataSourceName.ReadOnly = true;
                cbLinkedTo.Enabled = false;
                txtFromField.ReadOnly = true;
                txtToField.ReadOnly = true;
                txtQuery.ReadOnly = true;

                btnSaveQuery.Enabled = false;
                btnRemoveQuery.Enabled = false;
                btnCheckQuery.Enabled = false;
                btnAddQuery.Enabled = false;

            }
            ResumeLayout(false);
        }

        /// <summary>
        /// Rebuilds the row in the column order name, linked query, from field, to field, the same
        /// layout LVItemFromEVTAFENReportQuery produces.
        /// </summary>
        static void UpdateDetailLVItem(ListViewItem item, EVTAFENReportQuery detail)
        {
            item.SubItems.Clear();
            item.Text = detail.Name;
            item.SubItems.Add(detail.LinkedTo);
            item.SubItems.Add(detail.FromField);
            item.SubItems.Add(detail.ToField);
        }

        /// <summary>
        /// Builds a row for one stored query, with the name as the first column followed by
        /// LinkedTo, FromField and ToField.
        /// </summary>
        static ListViewItem LVItemFromEVTAFENReportQuery(EVTAFENReportQuery query)
        {
            var listViewItem = new ListViewItem
            {
                Text = query.Name
            };

            listViewItem.SubItems.Add(query.LinkedTo);
            listViewItem.SubItems.Add(query.FromField);
            listViewItem.SubItems.Add(query.ToField);
            return listViewItem;
        }

        /// <summary>
        /// Index 0 is "_Master" and isn't checked. Any other choice is tested for a mutual
        /// dependency between the chosen query and the one being edited. The choice is only stored
        /// in the detail when SaveQuery runs.
        /// </summary>
        private void cbLinkedTo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Se il numero di elementi della combo box Ã¨ zero allora non c'Ã¨ nulla da controllare

            if (cbLinkedTo.Items.Count == 0 || cbLinkedTo.SelectedIndex <= 0)
                return;

            // Ricava l'oggetto EVTAFENReportQuery in base al nome impostato nella combo box
            var lastDetail = m_Context._ReportQueries._Details.Find(detail => detail.Name == cbLinkedTo.Text);

            // The detail being edited is looked up by the name in the text box, which the
            // selection handler fills before setting the combo box.
            var newDetail = m_Context._ReportQueries._Details.Find(detail => detail.Name == txtDataSourceName.Text);

            // A mutual dependency resets the choice to index 0, "_Master"; that re-fires this
            // handler, which returns at once.
            if (EVTAFENReportQueries.CheckForMutualDependency(newDetail, lastDetail))
            {
                MessageBox.Show(m_Localizer["Query_dipendenza_reciproca_msg"]);
                cbLinkedTo.SelectedIndex = 0;
            }
        }
    }
}
