using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;

namespace TelneVia
{
	/// <summary>
	/// Report salvato nella tabella $$Reports (su classe, su tabella semplice o su query).
	/// </summary>
	public class MDBReport
	{
		private MDBApplication m_Application;
		private string m_sReport;
		private bool m_bReportLoaded;
		private string m_sColumns;
		private MDBCollection<MDBColumn> m_Columns;
		private Dictionary<MDBLink, List<MDBColumn>> m_dcLink;
		private string m_sLinkColumns;
		private MDBReportDocuments m_Documents;
		private bool m_bCreated;

		#region Costruttori
		public MDBReport(MDBApplication a_Application, DataRow a_Row)
		{
			m_Application = a_Application;
			try
			{
				ID = MDBUtilities.ToInt(a_Row["ID"]);
				Name = MDBUtilities.ToString(a_Row["Name"]);
				Description = MDBUtilities.ToString(a_Row["Description"]);
				Layout = MDBUtilities.ToInt(a_Row["Layout"]);
				PrintOrientation = MDBUtilities.ToInt(a_Row["PrintOrientation"]);
				m_sColumns = MDBUtilities.ToString(a_Row["Columns"]);
				m_sLinkColumns = MDBUtilities.ToString(a_Row["LinkColumns"]);
				Filter = MDBUtilities.ToString(a_Row["Filter"]);
				SortExpression = MDBUtilities.ToString(a_Row["SortExpression"]);
				Simple = MDBUtilities.ToBool(a_Row["Simple"]);
				Enabled = MDBUtilities.ToBool(a_Row["Enabled"]);
				Standard = MDBUtilities.ToBool(a_Row["Standard"]);
				IsOnQuery = MDBUtilities.ToBool(a_Row["is_on_query"]);
				Codice = MDBUtilities.ToString(a_Row["Codice"]);
				Note = MDBUtilities.ToString(a_Row["note"]);
				if (a_Row.Table.Columns.Contains("Report"))
				{
					m_sReport = MDBUtilities.ToString(a_Row["Report"]);
					m_bReportLoaded = true;
				}
				if (IsOnQuery)
					return;
				// riferimento alla tabella (report semplice) o alla classe
				if (Simple)
					Table = m_Application.GetTable(MDBUtilities.ToString(a_Row["TableName"]), false);
				else
					Class = m_Application.GetClass(MDBUtilities.ToString(a_Row["ClassCode"]));
				string l_sLinkName = MDBUtilities.ToString(a_Row["LinkName"]);
				if (!string.IsNullOrEmpty(l_sLinkName))
					Link = m_Application.Links[l_sLinkName];
			}
			catch (Exception ex)
			{
				throw new MDBException(this, "Errore leggendo il report con ID " + a_Row["ID"]?.ToString(), ex);
			}
		}

		public MDBReport(MDBApplication a_Application, MDB_Reports a_Report)
			: this(a_Application, a_Report.GetDataRow())
		{
		}

		private MDBReport(MDBApplication a_Application)
		{
			m_Application = a_Application;
			m_bReportLoaded = true;
			ID = -1;
		}
		#endregion

		#region Proprietà
		public int ID { get; private set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Codice { get; set; }
		public string Note { get; set; }
		public string Filter { get; private set; }
		public string SortExpression { get; private set; }
		public bool IsOnQuery { get; set; }
		public bool Simple { get; set; }
		public bool Standard { get; set; }
		public bool Enabled { get; set; }
		public int Layout { get; set; }
		public int PrintOrientation { get; set; }
		public MDBClass Class { get; set; }
		public MDBTable Table { get; set; }
		public MDBLink Link { get; set; }
		/// <summary>
		/// Utente del license checker che effettua la modifica (scritto nello storico).
		/// </summary>
		public string LC_user { get; set; }

		/// <summary>
		/// Definizione (xml) del report, letta su richiesta.
		/// </summary>
		public string Report
		{
			get
			{
				if (!m_bReportLoaded)
				{
					m_sReport = MDBUtilities.ToString(m_Application.DbProvider.ExecuteScalar(string.Format("select {0} from {1} where {2}={3}",
						m_Application.Vn("Report"), m_Application.Vn("$$Reports"), m_Application.Vn("ID"), m_Application.Vv(ID))));
					m_bReportLoaded = true;
				}
				return m_sReport;
			}
			set { m_sReport = value; m_bReportLoaded = true; }
		}

		public MDBCollection<MDBColumn> Columns
		{
			get
			{
				if (m_Columns == null)
				{
					m_Columns = new MDBCollection<MDBColumn>();
					MDBColumns l_Source = Simple ? Table?.GetColumns() : Class?.GetColumns();
					foreach (string l_sColumn in (m_sColumns ?? string.Empty).Split(new string[] { ")," }, StringSplitOptions.RemoveEmptyEntries))
					{
						MDBColumn l_Column = l_Source?[l_sColumn.Split('(', ')')[0]];
						if (l_Column != null)
							m_Columns.Add(l_Column);
					}
				}
				return m_Columns;
			}
			set { m_Columns = value; }
		}

		/// <summary>
		/// Colonne in formato "Nome(Descrizione)," come salvate in $$Reports.Columns.
		/// </summary>
		public string ColumnString
		{
			get { return m_Columns == null ? m_sColumns : string.Concat(m_Columns.Select(c => string.Format("{0}({1}),", c.Name, c.Description))); }
		}

		/// <summary>
		/// Colonne dei link, per ogni link.
		/// </summary>
		public Dictionary<MDBLink, List<MDBColumn>> dcLink
		{
			get
			{
				if (m_dcLink == null)
				{
					m_dcLink = new Dictionary<MDBLink, List<MDBColumn>>();
					MDBLinks l_Links = IsOnQuery ? null : (Simple ? Table?.Links : Class?.Links);
					if (l_Links != null)
						foreach (MDBLink l_Link in l_Links)
						{
							List<MDBColumn> l_LinkColumns = l_Link.ToTable.GetColumns().Cast<MDBColumn>().ToList();
							if (m_sLinkColumns != null)
							{
								string l_sEntry = m_sLinkColumns.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(e => e.Split('(')[0] == l_Link.Name);
								if (l_sEntry == null)
									continue;
								string[] l_Parts = l_sEntry.Split('(', ')');
								string[] l_Names = (l_Parts.Length > 1 ? l_Parts[1] : string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
								l_LinkColumns = l_Names.Select(n => l_LinkColumns.FirstOrDefault(c => c.Name == n)).Where(c => c != null).ToList();
							}
							m_dcLink.Add(l_Link, l_LinkColumns);
						}
				}
				return m_dcLink;
			}
		}

		/// <summary>
		/// Colonne dei link in formato "Link(col1,col2);" come salvate in $$Reports.LinkColumns.
		/// </summary>
		public string dcLinkString
		{
			get { return string.Concat(dcLink.Select(p => string.Format("{0}({1});", p.Key.Name, string.Join(",", p.Value.Select(c => c.Name))))); }
		}

		public MDBReportDocuments Documents
		{
			get { return m_Documents ?? (m_Documents = new MDBReportDocuments(m_Application, ID)); }
		}
		#endregion

		#region Funzioni
		/// <summary>
		/// Restituisce le bande del report (ordinate) ed eventualmente i loro controlli.
		/// </summary>
		public IEnumerable<ReportComponent> GetReportComponents(bool a_bWithChildren)
		{
			if (string.IsNullOrEmpty(Report))
				return new List<ReportComponent>();
			List<ReportComponent> l_Bands = GetComponents(XElement.Parse(Report).Element("Bands"), a_bWithChildren);
			l_Bands.Sort();
			return l_Bands;
		}

		private static List<ReportComponent> GetComponents(XElement a_Parent, bool a_bWithChildren)
		{
			List<ReportComponent> l_ret = new List<ReportComponent>();
			if (a_Parent == null)
				return l_ret;
			foreach (XElement l_Item in a_Parent.Elements().Where(e => e.Attribute("Ref") != null && e.Attribute("Name") != null && e.Attribute("ControlType") != null))
			{
				ReportComponent l_Component = new ReportComponent(l_Item);
				if (a_bWithChildren)
					l_Component.Children.AddRange(GetComponents(l_Item.Element("Controls"), true));
				l_ret.Add(l_Component);
			}
			return l_ret;
		}

		/// <summary>
		/// Salva il report su $$Reports ed eventualmente una versione nello storico.
		/// </summary>
		public void Update(bool a_bSaveHistory, string a_sVersionName)
		{
			try
			{
				MDB_Reports l_obj = new MDB_Reports(m_Application);
				if (ID > 0)
					l_obj.Load_FromDB(ID);
				l_obj.Name = Name;
				l_obj.Description = Description;
				l_obj.ClassCode = Simple || IsOnQuery ? string.Empty : Class?.Code;
				l_obj.TableName = Simple && !IsOnQuery ? Table?.Name : string.Empty;
				l_obj.Layout = Layout;
				l_obj.PrintOrientation = PrintOrientation;
				l_obj.Columns = ColumnString;
				l_obj.LinkName = Link?.Name;
				l_obj.LinkColumns = IsOnQuery ? null : dcLinkString;
				l_obj.Report = Report;
				l_obj.Filter = Filter;
				l_obj.SortExpression = SortExpression;
				l_obj.Simple = Simple;
				l_obj.Enabled = Enabled;
				l_obj.Standard = Standard;
				l_obj.is_on_query = IsOnQuery;
				l_obj.Codice = Codice;
				l_obj.note = Note;
				l_obj.Save_ToDB();
				ID = l_obj.ID;
				if (a_bSaveHistory)
					SaveHistory(l_obj, a_sVersionName);
				m_bCreated = false;
			}
			catch (Exception ex)
			{
				throw new MDBException(this, "Impossibile salvare il report " + Name, ex);
			}
		}

		/// <summary>
		/// Scrive nello storico lo stato salvato del report, con l'operazione indicata (UPDATE, DELETE, RESTORE...).
		/// </summary>
		public void SaveToHistory(string a_sVersionName, string a_sLCUser, string a_sOperation)
		{
			MDB_Reports l_obj = new MDB_Reports(m_Application);
			l_obj.Load_FromDB(ID);
			LC_user = a_sLCUser;
			SaveHistory(l_obj, a_sVersionName, a_sOperation);
		}

		/// <summary>
		/// Riporta il report alla versione indicata dello storico; se richiesto salva prima nello storico lo stato attuale.
		/// </summary>
		public void RestoreVersion(MDBReportVersion a_Version, bool a_bSaveHistory, string a_sVersionName, string a_sLCUser)
		{
			if (a_bSaveHistory)
				SaveToHistory(a_sVersionName, a_sLCUser, "UPDATE");
			Report = a_Version.Report;
			Name = a_Version.Name;
			Description = a_Version.Description;
			Simple = a_Version.Simple;
			IsOnQuery = a_Version.IsOnQuery;
			Class = a_Version.Class;
			Table = a_Version.Table;
			m_sColumns = a_Version.ColumnsString;
			m_Columns = null;
			// link, colonne dei link e filtro della versione, non esposti da MDBReportVersion
			MDB_ReportVersions l_Version = new MDB_ReportVersions(m_Application);
			l_Version.Load_FromDB(a_Version.ID);
			Link = string.IsNullOrEmpty(l_Version.LinkName) ? null : m_Application.Links[l_Version.LinkName];
			m_sLinkColumns = l_Version.LinkColumns;
			Filter = l_Version.Filter;
			m_dcLink = null;
			Layout = a_Version.Layout;
			PrintOrientation = a_Version.PrintOrientation;
			Enabled = a_Version.Enabled;
			Standard = a_Version.Standard;
			Codice = a_Version.Codice;
			Note = a_Version.Note;
			LC_user = a_sLCUser;
			Update(false, null);
		}

		private void SaveHistory(MDB_Reports a_Report, string a_sVersionName, string a_sOperation = null)
		{
			new MDB_ReportVersions(m_Application)
			{
				Id_Report = a_Report.ID, Name = a_Report.Name, Description = a_Report.Description, ClassCode = a_Report.ClassCode,
				Layout = a_Report.Layout, PrintOrientation = a_Report.PrintOrientation, Columns = a_Report.Columns,
				LinkName = a_Report.LinkName, LinkColumns = a_Report.LinkColumns, Report = a_Report.Report, Filter = a_Report.Filter,
				TableName = a_Report.TableName, Simple = a_Report.Simple, Enabled = a_Report.Enabled, Standard = a_Report.Standard,
				is_on_query = a_Report.is_on_query, Codice = a_Report.Codice, note = a_Report.note, VersionName = a_sVersionName,
				Tipo_operazione = a_sOperation ?? (m_bCreated ? "INSERT" : "UPDATE"), utente_LC = LC_user,
				utente_PC = Environment.UserName, nome_PC = Environment.MachineName, DataOra = DateTime.Now
			}.Save_ToDB();
		}

		private static MDBReport Create(MDBApplication a_Application, MDBClass a_Class, MDBTable a_Table, MDBCollection<MDBColumn> a_Columns,
			Dictionary<MDBLink, List<MDBColumn>> a_dcLink, string a_sName, string a_sDescription, string a_sReport, int a_nLayout,
			int a_nPrintOrientation, string a_sLinkName, string a_sLCUser, bool a_bSaveHistory, string a_sVersionName,
			bool a_bEnabled, bool a_bStandard, string a_sCodice, string a_sNote)
		{
			MDBReport l_Report = new MDBReport(a_Application)
			{
				Class = a_Class, Table = a_Table, Simple = a_Table != null, IsOnQuery = a_Class == null && a_Table == null,
				Columns = a_Columns ?? new MDBCollection<MDBColumn>(), Name = a_sName, Description = a_sDescription, Report = a_sReport,
				Layout = a_nLayout, PrintOrientation = a_nPrintOrientation, LC_user = a_sLCUser, Enabled = a_bEnabled,
				Standard = a_bStandard, Codice = a_sCodice, Note = a_sNote, m_bCreated = true,
				m_dcLink = a_dcLink ?? new Dictionary<MDBLink, List<MDBColumn>>()
			};
			if (!string.IsNullOrEmpty(a_sLinkName))
				l_Report.Link = a_Application.Links[a_sLinkName];
			l_Report.Update(a_bSaveHistory, a_sVersionName);
			a_Application.Reports.Add(l_Report);
			return l_Report;
		}

		/// <summary>
		/// Crea un report su una classe.
		/// </summary>
		public static MDBReport CreateReport(MDBApplication a_Application, MDBClass a_Class, MDBCollection<MDBColumn> a_Columns,
			Dictionary<MDBLink, List<MDBColumn>> a_dcLink, string a_sName, string a_sDescription, string a_sReport, int a_nLayout,
			int a_nPrintOrientation, string a_sLinkName, string a_sLCUser, bool a_bSaveHistory, string a_sVersionName,
			bool a_bEnabled, bool a_bStandard, string a_sCodice, string a_sNote)
		{
			return Create(a_Application, a_Class, null, a_Columns, a_dcLink, a_sName, a_sDescription, a_sReport, a_nLayout, a_nPrintOrientation,
				a_sLinkName, a_sLCUser, a_bSaveHistory, a_sVersionName, a_bEnabled, a_bStandard, a_sCodice, a_sNote);
		}

		/// <summary>
		/// Crea un report semplice su una tabella.
		/// </summary>
		public static MDBReport CreateSimpleReport(MDBApplication a_Application, MDBTable a_Table, MDBCollection<MDBColumn> a_Columns,
			Dictionary<MDBLink, List<MDBColumn>> a_dcLink, string a_sName, string a_sDescription, string a_sReport, int a_nLayout,
			int a_nPrintOrientation, string a_sLinkName, string a_sLCUser, bool a_bSaveHistory, string a_sVersionName,
			bool a_bEnabled, bool a_bStandard, string a_sCodice, string a_sNote)
		{
			return Create(a_Application, null, a_Table, a_Columns, a_dcLink, a_sName, a_sDescription, a_sReport, a_nLayout, a_nPrintOrientation,
				a_sLinkName, a_sLCUser, a_bSaveHistory, a_sVersionName, a_bEnabled, a_bStandard, a_sCodice, a_sNote);
		}

		/// <summary>
		/// Crea un report su query (le query sono salvate a parte in $$reports_queries).
		/// </summary>
		public static MDBReport CreateReportOnQuery(MDBApplication a_Application, string a_sName, string a_sDescription, string a_sReport,
			int a_nLayout, int a_nPrintOrientation, string a_sLCUser, bool a_bSaveHistory, string a_sVersionName,
			bool a_bEnabled, bool a_bStandard, string a_sCodice, string a_sNote)
		{
			return Create(a_Application, null, null, null, null, a_sName, a_sDescription, a_sReport, a_nLayout, a_nPrintOrientation,
				null, a_sLCUser, a_bSaveHistory, a_sVersionName, a_bEnabled, a_bStandard, a_sCodice, a_sNote);
		}
		#endregion
	}
}
