/*
 * Reads the dbsync_config name/value table and copies the valore of the rows named smtp, email_to
 * and email_from into plain properties. The constructor that takes an application sets up the
 * mapping and loads these values at once.
 */
using System.Data;
using System.Linq;

namespace TelneVia.dbsync
{
	[EVTAFEN_DBClass_Def(TableName = "dbsync_config")]
	public class EVTAFEN_dbsync_config: EVTAFEN_DBClass
	{
		#region [ PROPRIETA ]

		[EVTAFEN_DBColumn(Size = 50)]
		public string nome { get; set; }

		[EVTAFEN_DBColumn(Size = 250)]
		public string valore { get; set; }

		/// <summary>
		/// These three carry no column attribute; Load_FromDB fills them, and each stays null when
		/// its name has no row.
		/// </summary>
		public string smtp { get; set; }
		public string email_from { get; set; }
		public string email_to { get; set; }

		#endregion

		#region [ COSTRUTTORI ]

		public EVTAFEN_dbsync_config() { }

		public EVTAFEN_dbsync_config(EVTAFENApplication p_Application) : base(p_Application)
		{
			Initialize(this);
			Load_FromDB();
		}

		#endregion

		#region [ METODI ]

		public void Load_FromDB()
		{			
			using (DataTable dt = m_mdbApplication.DbProvider.GetTableData(new DbProviderModels.GetData_Par() { TableName = this.TableName }))
			{
				DataRow[] rows;
				if (dt.Rows.Count == 0)
					return;

				// If a name appears more than once, only the first matching row's valore is used.
				rows = dt.Select("nome='smtp'");
				if (rows.Length > 0)
				{
					smtp = rows[0]["valore"].ToString();
				}
				rows = dt.Select("nome='email_to'");
				if (rows.Length > 0)
				{
					email_to = rows[0]["valore"].ToString();
				}
				rows = dt.Select("nome='email_from'");
				if (rows.Length > 0)
				{
					email_from = rows[0]["valore"].ToString();
				}
			}
		}

		#endregion		
	}
}
