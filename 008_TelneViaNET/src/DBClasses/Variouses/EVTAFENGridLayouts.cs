/*
 * Maps rows of $$GridLayouts, one saved grid layout each, keyed by Id. A layout can belong to a
 * user, a group or neither, since UserID and GroupID are nullable, and is tied to an element
 * through CodificaElemento. Column order, visibility, sorting, grouping, summaries and widths, the
 * filter, the state and the expand state are each kept as a string column, alongside nullable
 * flags and a nullable PageSize.
 */
using TelneVia;
using System;

namespace TelneVia.DBClasses
{
    /// <summary>
    /// KeyFieldName is given explicitly and matches the casing of the Id property below.
    /// </summary>
    [EVTAFEN_DBClass_Def(TableName = "$$GridLayouts", KeyFieldName = "Id")]
    public class EVTAFENGridLayouts : EVTAFEN_DBClass
    {
        #region Fields

        [EVTAFEN_DBColumn]
        public int Id { get; set; }

        [EVTAFEN_DBColumn(Size = 250)]
        public string Name { get; set; }

        [EVTAFEN_DBColumn]
        public int? UserID { get; set; }

        [EVTAFEN_DBColumn]
        public int? GroupID { get; set; }

        /// <summary>   Codifica dell'elemento sul quale è possibile memorizzare più layout
        /// es : componente DNDGroup + Gruppo di filtri</summary>
        [EVTAFEN_DBColumn]
        public string CodificaElemento { get; set; }

        [EVTAFEN_DBColumn]
        public string ColumnOrder { get; set; }

        [EVTAFEN_DBColumn]
        public string ColumnInvisible { get; set; }

        [EVTAFEN_DBColumn]
        public string ColumnSort { get; set; }

        [EVTAFEN_DBColumn]
        public string ColumnGroup { get; set; }

        [EVTAFEN_DBColumn]
        public string ColumnSummary { get; set; }

        [EVTAFEN_DBColumn]
        public string ColumnWidth { get; set; }

        [EVTAFEN_DBColumn]
        public string Filter { get; set; }

        /// <summary>
        /// Nullable, so Default can be true, false or left null.
        /// </summary>
        [EVTAFEN_DBColumn]
        public bool? Default { get; set; }

        [EVTAFEN_DBColumn]
        public DateTime? LastChange { get; set; }

        [EVTAFEN_DBColumn]
        public int? PageSize { get; set; }

        [EVTAFEN_DBColumn]
        public bool? ShowSearchPanel { get; set; }

        [EVTAFEN_DBColumn]
        public bool? ShowGroupPanel { get; set; }

        [EVTAFEN_DBColumn]
        public string ColumnGroupsOrder { get; set; }

        [EVTAFEN_DBColumn]
        public string ColumnGroupsInvisible { get; set; }

        [EVTAFEN_DBColumn]
        public string ExpandState { get; set; }

        /// <summary>
        /// GridName and Name are the only capped strings here, at 250 characters each; every other
        /// string column in this class has no Size.
        /// </summary>
        [EVTAFEN_DBColumn(Size = 250)]
        public string GridName { get; set; }

        [EVTAFEN_DBColumn]
        public string state { get; set; }

        [EVTAFEN_DBColumn]
        public string component { get; set; }

        [EVTAFEN_DBColumn]
        public int? id_filter { get; set; }

        #endregion

        #region Costruttori

        public EVTAFENGridLayouts() : base()
        {
            Initialize(this);
        }

        public EVTAFENGridLayouts(EVTAFENApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        #endregion
    }
}
