/*
 * Describes one row of the "$$Lista" table as a record class. The class attribute names the table
 * and marks CodificaElemento as its key, and each property tagged as a column maps to a field of
 * that row, with a Size set on most text columns. Both constructors finish by calling Initialize
 * on the new instance.
 */
using System;

namespace TelneVia
{
    #region << Class MDB_Lista >>

    [MDB_DBClass_Def(TableName = "$$Lista", KeyFieldName = "CodificaElemento")]
    public class MDB_Lista : MDB_DBClass
    {
		#region << Fields >>

		/// <summary>
		/// Key column named by the class attribute; unlike most other text columns it sets no Size.
		/// </summary>
		[MDB_DBColumn()] public string CodificaElemento { get; set; } = null;
		[MDB_DBColumn()] public int? OrderNumber { get; set; } = null;
		[MDB_DBColumn(Size = 255)] public string Services { get; set; } = null;
		[MDB_DBColumn(Size = 50)] public string NomeTabella { get; set; } = null;
		[MDB_DBColumn(Size = 3)] public string Tipo { get; set; } = null;
		[MDB_DBColumn(Size = 255)] public string NomeBlk { get; set; } = null;
		[MDB_DBColumn(Size = 255)] public string LabelBlocks { get; set; } = null;
		[MDB_DBColumn(Size = 255)] public string Descrizione { get; set; } = null;
		[MDB_DBColumn(Size = 255)] public string NomeCampoID { get; set; } = null;
		[MDB_DBColumn(Size = 255)] public string NomeLayer { get; set; } = null;
		[MDB_DBColumn(Size = 50)] public string NomeTabADE { get; set; } = null;
		[MDB_DBColumn(Size = 50)] public string NomeCampoIdADE { get; set; } = null;
		[MDB_DBColumn(Size = 50)] public string Topology { get; set; } = null;
		[MDB_DBColumn() ] public bool? VisibleInMapGuide { get; set; } = null;
		[MDB_DBColumn()] public int? ExportRecCount { get; set; } = null;
		[MDB_DBColumn(Size = 255)] public string ExportDesc { get; set; } = null;
		[MDB_DBColumn(Size = 255)] public string TooltipFields { get; set; } = null;
		[MDB_DBColumn(Size = 255)] public string SistemaRiferimento { get; set; } = null;
		[MDB_DBColumn()] public bool? Visibile { get; set; } = null;
		[MDB_DBColumn()] public string Source { get; set; } = null;
		/// <summary>
		/// Non-nullable unlike its neighbours, so an unset value reads as 0 rather than null.
		/// </summary>
		[MDB_DBColumn()] public int Provider { get; set; } = default;
		[MDB_DBColumn()] public bool? Selectable { get; set; } = null;
		[MDB_DBColumn(Size = 50)] public string DefLayerName { get; set; } = null;
		/// <summary>
		/// Like Source, this text column sets no Size.
		/// </summary>
		[MDB_DBColumn()] public string DefStyleXML { get; set; } = null;
		[MDB_DBColumn()] public bool? Progress { get; set; } = null;
		[MDB_DBColumn()] public bool? History { get; set; } = null;
		[MDB_DBColumn()] public bool? ReadOnly { get; set; } = null;
		// Possibilità di filtrare la visibilità di un layer sulle applicazioni configurate.
		[MDB_DBColumn()] public int? AppVisibility { get; set; } = null;
		/// <summary>
		/// Stored next to AppVisibility as its own nullable flag; the class itself sets no link
		/// between them.
		/// </summary>
		[MDB_DBColumn()] public bool? gestione_visibilita_applicazioni { get; set; } = null;

		#endregion

		public MDB_Lista() { Initialize(this); }
        /// <summary>
        /// Same as the parameterless form, but first hands the application object to the base
        /// constructor before Initialize runs.
        /// </summary>
        public MDB_Lista(MDBApplication p_Application) : base(p_Application) { Initialize(this); }
    }

    #endregion

}
