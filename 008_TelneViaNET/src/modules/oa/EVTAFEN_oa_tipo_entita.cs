/*
 * Maps an oa_tipo_entita row that describes a kind of entity: its table name, its key field name
 * and select_comune. select_comune is a query template whose #key field# placeholder
 * EVTAFEN_oa_entita replaces to find the entity's comune. The constructor that takes an id loads
 * that row.
 */
namespace TelneVia.oa
{
	[EVTAFEN_DBClass_Def( TableName = "oa_tipo_entita" )]
	public class EVTAFEN_oa_tipo_entita : EVTAFEN_DBClass
	{
		#region [ PROPRIETA ]		
		
		[EVTAFEN_DBColumn()]		
		public int id { get; set; }

		[EVTAFEN_DBColumn(Size = 50)]
		public string descrizione { get; set; }

		[EVTAFEN_DBColumn(Size = 50)]
		public string nome_tabella { get; set; }

		[EVTAFEN_DBColumn(Size = 50)]
		public string nome_campo_chiave { get; set; }

		[EVTAFEN_DBColumn()]
		public string select_comune { get; set; }

		#endregion

		#region [ COSTRUTTORI ]

		public EVTAFEN_oa_tipo_entita() { }

		public EVTAFEN_oa_tipo_entita(EVTAFENApplication p_Application)
		   : base(p_Application)
		{
			Initialize(this);
		}

		public EVTAFEN_oa_tipo_entita(EVTAFENApplication p_Application, int p_id)
		   : base(p_Application)
		{
			Initialize(this);
			Load_FromDB(p_id);
		}

		#endregion
	}
}
