/*
 * Checks an application database for rows and columns that are out of step with one another, and
 * repairs them with SQL built at run time. Most Check methods run one count query through a lazily
 * created shared MDBCommand, and IsSuccess turns that count into ProblemReport.Success or one
 * specific problem value. GetReports routes a problem value to a matching Get...Reports method
 * that lists the offending names. The Fix methods delete, insert or update rows, or create columns
 * and tables. Most table and column names in the SQL pass through DbProvider.ValidateName and most
 * literals through ValidateValue. Expected table layouts for CheckTables and FixTables come from
 * embedded XML resources, selected by the schema name given at construction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Xml;

namespace TelneVia.Fixer
{
	/// <summary>
	/// Holds no state beyond the application, the schema name and the lazily made command, so one
	/// instance can run any mix of checks, reports and repairs. None of the methods here begins a
	/// transaction of its own.
	/// </summary>
	public class MDBFixer
	{
		#region Status variables
		/// <summary>
		/// Application whose DbProvider quotes, builds and runs all SQL here, and whose classes,
		/// tables and security groups the metadata-based checks walk.
		/// </summary>
		private MDBApplication m_Application;
		/// <summary>
		/// Schema name matched against the Name attribute of Schema elements in MDBStructure.xml
		/// and of NM_Type elements in NM_Fill.xml. The one-argument constructor sets it to General.
		/// </summary>
		private string m_XmlSchema;
		#endregion

		#region Private member functions
        
		/// <summary>
		/// Stabilisce se un oggetto è ritenuto correttamente eseguito o meno
		/// </summary>
		/// <param name="result">object</param>
		/// <returns>true = successo, false = non riuscito </returns>
		private bool IsSuccess(object result)
		{
			// Null and DBNull.Value count as success, so an empty scalar result passes. If the
			// command returns null for a query with no rows, such as the duplicate checks when
			// nothing repeats, that also counts as success.
			if(result == null || DBNull.Value == result)
				return true;
			// A count arrives boxed, so the type test comes before the unboxing. Only an int or a
			// long equal to zero passes; a zero of any other numeric type, such as decimal, falls
			// through to false.
			if(result is int && (int) result == 0 )
				return true;
			if(result is long && (long) result == 0 )
				return true;
			// Any other value, including every nonzero count, means the check found something.
			return false;
		}
		#endregion

		#region Constructors, destructors & similar
        /// <summary>
        /// Create MDBFixer
        /// </summary>
        /// <param name="a_Application">MDBApplication instance</param>
		public MDBFixer(MDBApplication a_Application):this(a_Application,"General")
		{
		}

        /// <summary>
        /// Stores the application and the schema name only. No database work happens until a check,
        /// report or repair method is called.
        /// </summary>
        public MDBFixer(MDBApplication a_Application, string a_XmlSchema)
        {
            m_Application = a_Application;
            m_XmlSchema = a_XmlSchema;
		}
        #endregion

        #region Member functions		
		/// <summary>
		/// Created on first use of Command and then reused by every later ExecuteScalar and
		/// ExecuteNonQuery call from this instance.
		/// </summary>
		private MDBCommand m_Command = null;
		/// <summary>
		/// Lazy accessor: the first read builds an MDBCommand on m_Application, and later reads
		/// return that same object. All command-based queries of one instance therefore share it.
		/// </summary>
		private MDBCommand Command 
		{
			get
			{
				if(m_Command == null)
					m_Command = new MDBCommand(m_Application);
				return m_Command;
			}
		}

		/// <summary>
		/// Cerca eccessi nella lista dei servizi
		/// <remarks> Viene effettuato un confronto fra la lista dei servizi ($$CATEGORIAELEMENTO) e le classi ($$Lista). Se esiste almeno un servizio non referenziato il check fallisce</remarks>
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckUnusedServices()
		{	
			// Counts $$CATEGORIAELEMENTO rows whose CODE matches the first two characters of no
			// CodificaElemento in $$Lista. For example, if $$Lista holds only CodificaElemento
			// values AB12 and AB77, the prefix set is {AB}, so a CODE of CD is counted and the
			// check fails.
			object result = Command.ExecuteScalar(
				string.Format("select count(*) from {0} where {1} not in (select distinct left({2},2) from {3})",
					m_Application.DbProvider.ValidateName("$$CATEGORIAELEMENTO"),
					m_Application.DbProvider.ValidateName("CODE"),
					m_Application.DbProvider.ValidateName("CodificaElemento"),
					m_Application.DbProvider.ValidateName("$$Lista")
				));
			// A count of zero maps to Success, and any other count maps to this check's single
			// problem value. The count itself is dropped; GetUnusedServicesReports recovers the
			// matching names.
			if(IsSuccess(result))
				return ProblemReport.Success;
			else
				return ProblemReport.UnusedServices;
		}

		/// <summary>
		/// Cerca eccessi nella lista delle classi
		/// <remarks>Viene effettuato un confronto fra la lista dei servizi ($$CATEGORIAELEMENTO) e le classi($$Lista). Se esiste almeno una classe il cui servizio non è referenziato il check fallisce</remarks>
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckUnusedClasses()
		{	
			// Mirror of CheckUnusedServices. It counts $$Lista rows whose two-character
			// CodificaElemento prefix is not any CODE in $$CATEGORIAELEMENTO; for example,
			// CodificaElemento XY5 counts when there is no XY service.
			object result =  Command.ExecuteScalar(
				string.Format("select count(*) from {0} where left({1},2) not in (select distinct {2} from {3})",
					m_Application.DbProvider.ValidateName("$$Lista"),
					m_Application.DbProvider.ValidateName("CodificaElemento"),
					m_Application.DbProvider.ValidateName("CODE"),
					m_Application.DbProvider.ValidateName("$$CATEGORIAELEMENTO")
				));
			if(IsSuccess(result))
				return ProblemReport.Success;
			else
				return ProblemReport.UnusedClasses;
		}

		/// <summary>
		/// Cerca eccessi nella lista dei campi
		/// <remarks>Viene effettuato un confronto fra la lista dei campi ($$ListaCampi) e le classi ($$Lista). 
		/// Se esiste almeno un campo la cui tabella non è referenziata il check fallisce</remarks>
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckUnusedColumns()
		{	
			// Counts $$ListaCampi rows whose NomeTabella appears in no $$Lista row. The same
			// column name, NomeTabella, is used on both sides of the NOT IN.
			object result =  Command.ExecuteScalar(
				string.Format("select count(*) from {0} where {1} not in (select {1} from {2})",
					m_Application.DbProvider.ValidateName("$$ListaCampi"),
					m_Application.DbProvider.ValidateName("NomeTabella"),
					m_Application.DbProvider.ValidateName("$$Lista")
				));
			if(IsSuccess(result))
				return ProblemReport.Success;
			else
				return ProblemReport.UnusedColumns;
		}

		/// <summary>
		/// Cerca eccessi nella security delle tabelle
		/// <remarks>Viene effettuato un confronto fra la lista delle tabelle ($$S_Tables) e gli oggetti in MDB (Tabelle). Se esiste almeno una tabella non referenziata il check fallisce</remarks>
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckUnsecurityTables()
		{	
            // Counts $$Lista tables that have no $$S_Tables row whose Name equals their
            // NomeTabella, that is, tables still missing a table-security entry.
            object result = Command.ExecuteScalar(
              string.Format("select count(*) from {0} where {1} not in (select {2} from {3})",
                  m_Application.DbProvider.ValidateName("$$Lista"),
                  m_Application.DbProvider.ValidateName("NomeTabella"),
                  m_Application.DbProvider.ValidateName("Name"),
                  m_Application.DbProvider.ValidateName("$$S_Tables")
              ));

            if (IsSuccess(result))
                return ProblemReport.Success;
            else
                return ProblemReport.UnsecurityTables;
		}

		/// <summary>
		/// Cerca eccessi nella security delle colonne
		/// <remarks>Viene effettuato un confronto fra la lista delle colonne ($$S_Columns) e gli oggetti in MDB (colonne di tabelle). Se esiste almeno una colonna non referenziata il check fallisce</remarks>
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckUnsecurityColumns()
		{	
            // Correlated query. For each $$ListaCampi row, the innermost part finds the $$S_Tables
            // row whose Name equals that row's NomeTabella, and the middle part collects the Name
            // values of the $$S_Columns rows with that TableID. The row is counted when its
            // NomeCampo is not among them, so a field listed for table T but absent from T's
            // security columns fails the check.
            object result = Command.ExecuteScalar(
                string.Format("select count(*) from {0} where {1} not in (select {2} from {3} where {3}.{4} in (select {5} from {6} where {6}.{2} = {0}.{7}))",
                    m_Application.DbProvider.ValidateName("$$ListaCampi"),
                    m_Application.DbProvider.ValidateName("NomeCampo"),
                    m_Application.DbProvider.ValidateName("Name"),
                    m_Application.DbProvider.ValidateName("$$S_Columns"),
                    m_Application.DbProvider.ValidateName("TableID"),
                    m_Application.DbProvider.ValidateName("ID"),
                    m_Application.DbProvider.ValidateName("$$S_Tables"),
                    m_Application.DbProvider.ValidateName("NomeTabella")
                ));
            if (IsSuccess(result))
                return ProblemReport.Success;
            else
                return ProblemReport.UnsecurityColumns;
		}

		/// <summary>
		/// Cerca eccessi nella security dei gruppi per tabelle
		/// <remarks>Viene effettuato un confronto fra security per tabelle ($$S_Tables) e i gruppi</remarks>
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckUnsecurityRows()
		{
			// Pairs every $$S_Groups row with every $$S_Tables row and counts the pairs for which
			// $$S_RowSecurity has no row with that GroupID and TableID. With 3 groups and 4 tables
			// there are 12 pairs; if 11 of them have row security, the count is 1.
			object result =  Command.ExecuteScalar(
				string.Format("select count(*) from {0}, {1} where {0}.{2} not in (select {3} from {4} where {5} = {6}.{2})",
					m_Application.DbProvider.ValidateName("$$S_Groups"),
					m_Application.DbProvider.ValidateName("$$S_Tables"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("GroupID"),
					m_Application.DbProvider.ValidateName("$$S_RowSecurity"),
					m_Application.DbProvider.ValidateName("TableID"),
					m_Application.DbProvider.ValidateName("$$S_Tables")
				));

			// The failure value here is UnsecuritySTables. GetReports routes it to
			// GetUnsecuritySTablesReports, which lists these same group/table pairs.
			if(IsSuccess(result))
				return ProblemReport.Success;
			else
				return ProblemReport.UnsecuritySTables;
		}

		/// <summary>
		/// Cerca eccessi nella security dei gruppi per colonne delle tabelle
		/// <remarks>Viene effettuato un confronto fra security per colonne delle tabelle ($$S_Columns) e i gruppi</remarks>
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckUnsecuritySColumns()
		{	
			// Same cross-product test as CheckUnsecurityRows, applied to pairs of a group and a
			// security column. A pair counts when $$S_ColumnSecurity has no row with that GroupID
			// and a ColumnID equal to the column's ID.
			object result = Command.ExecuteScalar(
				string.Format("select count(*) from {0}, {1} where {0}.{2} not in (select {3} from {4} where {5} = {1}.{2})",
					m_Application.DbProvider.ValidateName("$$S_Groups"),
					m_Application.DbProvider.ValidateName("$$S_Columns"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("GroupID"),
					m_Application.DbProvider.ValidateName("$$S_ColumnSecurity"),
					m_Application.DbProvider.ValidateName("ColumnID")
				));

			if(IsSuccess(result))
				return ProblemReport.Success;
			else
				return ProblemReport.UnsecuritySColumns;
		}

		/// <summary>
		/// Cerca eccessi nella security delle tabelle
		/// <remarks>Viene effettuato un confronto fra la lista delle tabelle ($$S_Tables) e la lista delle tabelle ($$Lista). Se esiste almeno una tabella non referenziata il check fallisce</remarks>
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckUnusedSecurityTables()
		{	
            // Reverse of CheckUnsecurityTables: counts $$S_Tables rows whose Name is no longer any
            // NomeTabella in $$Lista.
            object result = Command.ExecuteScalar(
              string.Format("select count(*) from {0} where {1} not in (select {2} from {3})",
                  m_Application.DbProvider.ValidateName("$$S_Tables"),
                  m_Application.DbProvider.ValidateName("Name"),
                  m_Application.DbProvider.ValidateName("NomeTabella"),
                  m_Application.DbProvider.ValidateName("$$Lista")
              ));

            if (IsSuccess(result))
                return ProblemReport.Success;
            else
                return ProblemReport.UnusedSecurityTables;
        }

		/// <summary>
		/// Cerca eccessi nella security delle colonne
		/// <remarks>Viene effettuato un confronto fra la lista delle colonne ($$S_Columns) e le colonne ($$ListaCampi). Se la colonna della tabella non esiste il check fallisce</remarks>
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckUnusedSecurityColumns()
		{	
            // For each $$S_Columns row, the inner query joins $$ListaCampi to $$S_Tables on the
            // table name. It keeps only the table whose ID equals this row's TableID, which gives
            // the NomeCampo list of that table. The row counts when its Name is not in that list,
            // so a security column whose field no longer exists in its own table fails the check.
            object result = Command.ExecuteScalar(
                string.Format("select count(*) from {0} where {1} not in (select {2} from {3} left join {4} on {3}.{5} = {4}.{1} where {0}.{6} = {4}.{7} )",
                    m_Application.DbProvider.ValidateName("$$S_Columns"),
                    m_Application.DbProvider.ValidateName("Name"),
                    m_Application.DbProvider.ValidateName("NomeCampo"),
                    m_Application.DbProvider.ValidateName("$$ListaCampi"),
                    m_Application.DbProvider.ValidateName("$$S_Tables"),
                    m_Application.DbProvider.ValidateName("NomeTabella"),
                    m_Application.DbProvider.ValidateName("TableID"),
                    m_Application.DbProvider.ValidateName("ID")

                ));

            if (IsSuccess(result))
                return ProblemReport.Success;
            else
                return ProblemReport.UnusedSecurityColumns;
		}

		/// <summary>
		/// Cerca eccessi nella security dei gruppi per tabelle
		/// <remarks>Viene effettuato un confronto fra security per tabelle ($$S_RowSecurity), la lista delle tabelle ($$S_Tables) e i gruppi ($$S_Groups)</remarks>
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckUnusedSecurityRows()
		{
			// Counts $$S_RowSecurity rows whose TableID is missing from $$S_Tables or whose
			// GroupID is missing from $$S_Groups. Either dangling reference alone is enough.
			object result = Command.ExecuteScalar(
				string.Format("select count(*) from {0} where {1} not in (select {2} from {3}) or {4} not in (select {2} from {5})",
					m_Application.DbProvider.ValidateName("$$S_RowSecurity"),
					m_Application.DbProvider.ValidateName("TableID"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("$$S_Tables"),
					m_Application.DbProvider.ValidateName("GroupID"),
					m_Application.DbProvider.ValidateName("$$S_Groups")
				));

			if(IsSuccess(result))
				return ProblemReport.Success;
			else
				return ProblemReport.UnusedSecurityRows;
		}

		/// <summary>
		/// Cerca eccessi nella security dei gruppi per colonne delle tabelle
		/// <remarks>Viene effettuato un confronto fra security per colonne delle tabelle ($$S_ColumnSecurity), la lista delle colonne ($$S_Columns) e i gruppi ($$S_Groups)</remarks>
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckUnusedSecuritySColumns()
		{	
			// Column-level counterpart: counts $$S_ColumnSecurity rows whose ColumnID or GroupID
			// no longer matches any ID in $$S_Columns or $$S_Groups.
			object result =  Command.ExecuteScalar(
				string.Format("select count(*) from {0} where {1} not in (select {2} from {3}) or {4} not in (select {2} from {5})",
					m_Application.DbProvider.ValidateName("$$S_ColumnSecurity"),
					m_Application.DbProvider.ValidateName("ColumnID"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("$$S_Columns"),
					m_Application.DbProvider.ValidateName("GroupID"),
					m_Application.DbProvider.ValidateName("$$S_Groups")
				));

			if(IsSuccess(result))
				return ProblemReport.Success;
			else
				return ProblemReport.UnusedSecuritySColumns;
		}

       /// <summary>
		/// Cerca duplicati nella security delle colonne
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckDuplicateSecuritySColumns()
		{	
			// Groups $$S_Columns by Name and TableID and keeps the groups with more than one row.
			// The scalar taken is the count of the first such group. If names A and B of table 7
			// each appear twice, the first group yields 2, which IsSuccess rejects; with no
			// duplicates the query returns no rows.
			object result = Command.ExecuteScalar(
				string.Format("select count(*), {0} from {1} group by {0}, {2} having count(*) > 1",
					m_Application.DbProvider.ValidateName("Name"),
					m_Application.DbProvider.ValidateName("$$S_Columns"),
					m_Application.DbProvider.ValidateName("TableID")
				));
			if(IsSuccess(result))
				return ProblemReport.Success;
			else
				return ProblemReport.DuplicateSecuritySColumns;
		}

		/// <summary>
		/// Cerca duplicati nella security delle tabelle
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckDuplicateSecuritySTables()
		{	
			// Same duplicate test for $$S_Tables, but grouped by Name alone, so two rows naming
			// the same table fail the check whatever their IDs.
			object result = Command.ExecuteScalar(
				string.Format("select count(*), {0} from {1} group by {0} having count(*) > 1",
					m_Application.DbProvider.ValidateName("Name"),
					m_Application.DbProvider.ValidateName("$$S_Tables")
				));
			if(IsSuccess(result))
				return ProblemReport.Success;
			else
				return ProblemReport.DuplicateSecuritySTables;
		}

        //Check the GroupsSecurity
        public ProblemReport CheckGroupsSecurity()
        {
            // Counts $$S_ControlSecurity5 rows whose GroupID has no matching ID in $$S_Groups.
            // FixGroupsSecurity deletes exactly these rows.
            object result = Command.ExecuteScalar(
                string.Format("select count(*) from {0} where {1} not in (select {2} from {3})",
                    m_Application.DbProvider.ValidateName("$$S_ControlSecurity5"),
                    m_Application.DbProvider.ValidateName("GroupID"),
                    m_Application.DbProvider.ValidateName("ID"),
                    m_Application.DbProvider.ValidateName("$$S_Groups")));

            if (IsSuccess(result))
                return ProblemReport.Success;
            else
                return ProblemReport.UnusedGroupsSecurity;
        }

        //Check the ControlsSecurity
        public ProblemReport CheckControlsSecurity()
        {
            // Counts $$S_ControlSecurity5 rows whose ControlID has no matching ID in
            // $$T_Controls5. FixControlsSecurity deletes exactly these rows.
            object result = Command.ExecuteScalar(
                string.Format("select count(*) from {0} where {1} not in (select {2} from {3})",
                    m_Application.DbProvider.ValidateName("$$S_ControlSecurity5"),
                    m_Application.DbProvider.ValidateName("ControlID"),
                    m_Application.DbProvider.ValidateName("ID"),
                    m_Application.DbProvider.ValidateName("$$T_Controls5")));

            if (IsSuccess(result))
                return ProblemReport.Success;
            else
                return ProblemReport.UnusedControlsSecurity;
        }

        //Check Missing Controls
        public ProblemReport CheckMissingControlsSecurity()
        {
            // Builds every group/control pair from $$S_Groups and $$T_Controls5 as the derived
            // table x. It left-joins the stored $$S_ControlSecurity5 rows on both IDs and counts
            // the pairs where no row joined. With 2 groups and 5 controls there are 10 pairs; 8
            // stored rows leave a count of 2. FixMissingControlsSecurity inserts the same pairs.
            object result = Command.ExecuteScalar(
                string.Format("select count(*) from (select g.{1} AS {2}, c.{1} as {3} from {4} g, {5} c) x left outer join {0} as cs on cs.{2} = x.{2} and cs.{3} = x.{3} where cs.{2} is null",
                    m_Application.DbProvider.ValidateName("$$S_ControlSecurity5"),
                    m_Application.DbProvider.ValidateName("ID"),
                    m_Application.DbProvider.ValidateName("GroupID"),
                    m_Application.DbProvider.ValidateName("ControlID"),
                    m_Application.DbProvider.ValidateName("$$S_Groups"),
                    m_Application.DbProvider.ValidateName("$$T_Controls5")));

            if (IsSuccess(result))
                return ProblemReport.Success;
            else
                return ProblemReport.MissingControlsSecurity;
        }

		/// <summary>
		/// Cerca eccessi nella tabella del catalogo documenti
		/// <remarks>Viene effettuato un confronto fra il catalogo dei documenti e le tipologie dei documenti categorizzati. Se esiste un documento categorizzato con tipologia inesistente il check fallisce</remarks>
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckDocumentCatalog()
		{
			// Counts $$DOCCAT_DOCUMENTS rows whose TYPE_ID matches no ID in
			// $$DOCCAT_DOCUMENT_TYPES. FixDocumentCatalog reassigns these rows.
			object result =  Command.ExecuteScalar(
				string.Format("select count(*) from {0} where {1} not in (select {2} from {3})",
					m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENTS"),
					m_Application.DbProvider.ValidateName("TYPE_ID"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_TYPES")
				));
			if(IsSuccess(result))
				return ProblemReport.Success;
			else
				return ProblemReport.DocumentCatalog;
		}

		/// <summary>
		/// Cerca tabelle inesistenti
		/// </summary>
		/// <returns>ProblemReport.Success se la verifica non ha risultati, altrimenti il problema rilevato</returns>
		public ProblemReport CheckTables()
		{    
			// The expected layout is an XML resource embedded in this assembly. If the resource is
			// missing, the stream is null and Load fails, so an exception leaves this check
			// instead of a problem value.
			Stream MDBStructure = Assembly.GetExecutingAssembly().GetManifestResourceStream("TelneVia.MDBStructure.xml");
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(MDBStructure);

            // Under the root element, selects the children of Tables inside the Schema element
            // whose Name equals m_XmlSchema. Each child element describes one table, and its own
            // element children describe that table's columns.
            XmlNodeList xmlTables = xmlDocument.DocumentElement.SelectNodes("Schema[@Name='" + m_XmlSchema + "']/Tables/*");
			foreach(XmlNode xmlTable in xmlTables)
			{
				// Every table element must carry a Name attribute; without one, the indexer
				// returns null and this line throws.
				string tableName = xmlTable.Attributes["Name"].Value;
                // A table the application does not know returns null, which ends the check at once
                // with ProblemReport.Tables.
                MDBTable table = m_Application.GetTable(tableName, false);
				if(table!=null)
				{
					foreach(XmlNode xmlColumn in xmlTable.ChildNodes)
					{
						// Only element children are treated as columns, so comment and whitespace
						// nodes kept by XmlDocument are skipped.
						if(xmlColumn.NodeType == XmlNodeType.Element)
						{
							// Looks the column up by name in the existing table. The first
							// expected column not found ends the scan with ProblemReport.Tables,
							// so the result says that something is missing but not what or how
							// much.
							if(table.GetColumns()[xmlColumn.Attributes["Name"].Value] == null)
								return ProblemReport.Tables;
						}
					}
				}
				else
					return ProblemReport.Tables;
			}
			// Reached only when every listed table exists with every listed column. Extra tables
			// or columns in the database are not examined.
			return ProblemReport.Success;
		}
        //Cerca opzioni inesistenti
        public ProblemReport CheckUnusedOptions()
        {
            // verifica attuale: verifica che non ci siano opzioni targate 3wGIS.Class.Order / DBViewer / 3wGIS.Service.Order

            object result = Command.ExecuteScalar(
				string.Format("select count(*) from {0} where {1} like '3wgis.Class.Order.%' or {1} like '3wgis.Service.Order.%' or {1} like 'DBViewer.%' or {1} = '3wGIS.DefaultTool' or {1} = '3wGIS.FullScreen' or {1} = '3wGIS.MapProvider' or {1} = '3wGIS.PanelType' or {1} = '3wGIS.ToobarImageSize'",
					m_Application.DbProvider.ValidateName("$$Options"),
                    m_Application.DbProvider.ValidateName("OptName")));

            // The count covers option names that start with one of three prefixes before the %
            // wildcard or equal one of five exact names. The patterns are inline SQL text in this
            // check, while FixUnusedOptions passes the same patterns through ValidateValue.
            if (IsSuccess(result))
                return ProblemReport.Success;
            else
                return ProblemReport.UnusedOptions;
        }

        /// <summary>
        /// Passes when every class not of type EClassType.Data already has all seven map columns
        /// that ImportMapDataToClasses creates. The first class missing any of them returns
        /// ImportCoordinates.
        /// </summary>
        public ProblemReport CheckImportCoordinates()
        {
            foreach (MDBClass Class in m_Application.GetAllClasses())
            {
                // Data classes are skipped here; CheckRemoveCoordinates covers them with the
                // opposite rule.
                if (Class.Type == EClassType.Data)
                    continue;

                // Each lookup calls GetColumns again, and a null entry means the named column is
                // absent.
                if (Class.GetColumns()["LowerLeftX"] == null || Class.GetColumns()["LowerLeftY"] == null ||
                    Class.GetColumns()["UpperRightX"] == null || Class.GetColumns()["UpperRightY"] == null ||
                    Class.GetColumns()["TurningAngle"] == null || Class.GetColumns()["MapName"] == null ||
                    Class.GetColumns()["BlockName"] == null)
                    return ProblemReport.ImportCoordinates;
            }
            return ProblemReport.Success;
        }

        /// <summary>
        /// Opposite of CheckImportCoordinates: only classes of type Data are examined, and any of
        /// them still carrying one of five coordinate columns fails the check. MapName and
        /// BlockName are not part of this test.
        /// </summary>
        public ProblemReport CheckRemoveCoordinates()
        {
            foreach (MDBClass Class in m_Application.GetAllClasses())
            {
                if (Class.Type != EClassType.Data)
                    continue;

                if (Class.GetColumns()["LowerLeftX"] != null || Class.GetColumns()["LowerLeftY"] != null ||
                    Class.GetColumns()["UpperRightX"] != null || Class.GetColumns()["UpperRightY"] != null ||
                    Class.GetColumns()["TurningAngle"] != null)
                    return ProblemReport.RemoveCoordinates;
            }
            return ProblemReport.Success;
        }
		#endregion

        #region Query and reports
        /// <summary>
        /// Maps a problem value to its detail report. Only the fifteen cases below are handled. Any
        /// other value, Success included, leaves stringResult null, so callers can receive null as
        /// well as a list that may be empty.
        /// </summary>
        public List<string> GetReports(ProblemReport report)
        {
            List<string> stringResult = null;
            switch (report)
            {
                case ProblemReport.UnusedServices:
                    stringResult = GetUnusedServicesReports();
                    break;
                case ProblemReport.UnusedClasses:
                    stringResult = GetUnusedClassesReports();
                    break;
                case ProblemReport.ClassesWithoutTables:
                    stringResult = GetClassesWithoutTablesReports();
                    break;
                case ProblemReport.UnusedColumns:
                    stringResult = GetUnusedColumnsReports();
                    break;
                case ProblemReport.UnsecurityTables:
                    stringResult = GetUnsecurityTablesReports();
                    break;
                case ProblemReport.UnsecurityColumns:
                    stringResult = GetUnsecurityColumnsReports();
                    break;
                case ProblemReport.UnsecuritySTables:
                    stringResult = GetUnsecuritySTablesReports();
                    break;
                case ProblemReport.UnsecuritySColumns:
                    stringResult = GetUnsecuritySColumnsReports();
                    break;
                case ProblemReport.UnusedSecurityTables:
                    stringResult = GetUnusedSecurityTablesReports();
                    break;
                case ProblemReport.UnusedSecurityColumns:
                    stringResult = GetUnusedSecurityColumnsReports();
                    break;
                case ProblemReport.UnusedSecurityRows:
                    stringResult = GetUnusedSecurityRowsReports();
                    break;
                case ProblemReport.UnusedSecuritySColumns:
                    stringResult = GetUnusedSecuritySColumnsReports();
                    break;
                case ProblemReport.DocumentCatalog:
                    stringResult = GetDocumentCatalogReports();
                    break;
                case ProblemReport.Tables:
                    stringResult = GetTablesReports();
                    break;
                case ProblemReport.UnusedOptions:
                    stringResult = GetUnusedOptionsReports();
                    break;
            }
            return stringResult;
        }

        /// <summary>
        /// Lists the CODE values that CheckUnusedServices counts, using the same NOT IN condition
        /// and adding one string per row.
        /// </summary>
        public List<string> GetUnusedServicesReports()
        {
            List<string> stringResult = new List<string>();

            try
            {
                string query = string.Format(@"select {0} from {1} where {0} not in (select distinct left({2},2) from {3})",
                                                 m_Application.DbProvider.ValidateName("CODE"),
                                                 m_Application.DbProvider.ValidateName("$$CATEGORIAELEMENTO"),
                                                 m_Application.DbProvider.ValidateName("CodificaElemento"),
                                                 m_Application.DbProvider.ValidateName("$$Lista"));
                // GetTableData loads the whole result into a DataTable before the loop reads its
                // first column.
                DataTable dataTable = m_Application.DbProvider.GetTableData(query);
                foreach (DataRow row in dataTable.Rows)
                {
                    stringResult.Add(row[0].ToString());
                }
                return stringResult;
            }
            catch
            {
                // Any failure while building or running the query is swallowed. The caller gets
                // the rows added before the error, which is an empty list if the failure came
                // before the loop.
                return stringResult;
            }
        }

        /// <summary>
        /// Lists the Descrizione of each $$Lista row that CheckUnusedClasses counts. Errors are
        /// swallowed the same way as in GetUnusedServicesReports.
        /// </summary>
        public List<string> GetUnusedClassesReports()
        {
            List<string> stringResult = new List<string>();

            try
            {
                string query = string.Format(@"select {0} from {1} where left({2},2) not in (select distinct {3} from {4})",
                                             m_Application.DbProvider.ValidateName("Descrizione"),
                                             m_Application.DbProvider.ValidateName("$$Lista"),
                                             m_Application.DbProvider.ValidateName("CodificaElemento"),
                                             m_Application.DbProvider.ValidateName("CODE"),
                                             m_Application.DbProvider.ValidateName("$$CATEGORIAELEMENTO"));

                DataTable dataTable = m_Application.DbProvider.GetTableData(query);
                foreach (DataRow row in dataTable.Rows)
                {
                    stringResult.Add(row[0].ToString());
                }

                return stringResult;
            }
            catch
            {
                return stringResult;
            }
        }

        /// <summary>
        /// Walks every $$Lista row and keeps the Descrizione of each row whose NomeTabella is not a
        /// table known to the application. The test is made in code, row by row, through GetTable
        /// rather than in SQL. Because a data reader is used, the connection is managed explicitly.
        /// </summary>
        public List<string> GetClassesWithoutTablesReports()
        {
            List<string> stringResult = new List<string>();
            try
            {
                // The connection is opened only when DbProvider reports no active transaction. The
                // finally block repeats the same test, so, as long as the flag does not change
                // meanwhile, the connection is closed only when this method opened it.
                if (!m_Application.DbProvider.TransactionActive)
                    m_Application.DbProvider.OpenConnection();
                var query = string.Format(@"select {0},{1} from {2}",
                      m_Application.DbProvider.ValidateName("Descrizione"),
                      m_Application.DbProvider.ValidateName("NomeTabella"),
                      m_Application.DbProvider.ValidateName("$$Lista"));

                // The using block disposes the reader before the finally block closes the
                // connection.
                using (IDataReader reader = m_Application.DbProvider.ExecuteSelect(query))
                {
                    while (reader.Read())
                    {
                        // Columns are fetched by their unquoted names through GetOrdinal, even
                        // though the query selected them through ValidateName.
                        if (m_Application.GetTable(reader[reader.GetOrdinal("NomeTabella")].ToString(), false) == null)
                        {
                            stringResult.Add(reader[reader.GetOrdinal("Descrizione")].ToString());
                        }
                    }
                    return stringResult;
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                if (!m_Application.DbProvider.TransactionActive)
                    m_Application.DbProvider.CloseConnection();
            }
        }

        /// <summary>
        /// Lists the LabelCampo of each $$ListaCampi row that CheckUnusedColumns counts. There is
        /// no try block here, so query errors reach the caller.
        /// </summary>
        public List<string> GetUnusedColumnsReports()
        {
            List<string> stringResult = new List<string>();
            string query = string.Format(@"select {0} from {1} where {2} not in (select {2} from {3})",
                                             m_Application.DbProvider.ValidateName("LabelCampo"),
                                             m_Application.DbProvider.ValidateName("$$ListaCampi"),
                                             m_Application.DbProvider.ValidateName("NomeTabella"),
                                             m_Application.DbProvider.ValidateName("$$Lista"));

            DataTable dataTable = m_Application.DbProvider.GetTableData(query);
            foreach(DataRow row in dataTable.Rows)
            {
              stringResult.Add(row[0].ToString());
            }

            return stringResult;
          
        }

        /// <summary>
        /// Lists the NomeTabella values of $$Lista rows that lack an $$S_Tables entry, the same
        /// rows CheckUnsecurityTables counts. Errors reach the caller.
        /// </summary>
        public List<string> GetUnsecurityTablesReports()
        {
            List<string> stringResult = new List<string>();
            string query = string.Format(@"select {0} from {1} where {0} not in (select {2} from {3})",
                                                 m_Application.DbProvider.ValidateName("NomeTabella"),
                                                 m_Application.DbProvider.ValidateName("$$Lista"),
                                                 m_Application.DbProvider.ValidateName("Name"),
                                                 m_Application.DbProvider.ValidateName("$$S_Tables"));

            DataTable dataTable = m_Application.DbProvider.GetTableData(query);
            foreach (DataRow row in dataTable.Rows)
            {
                stringResult.Add(row[0].ToString());
            }

            return stringResult;
        }

        /// <summary>
        /// Uses the same correlated condition as CheckUnsecurityColumns but returns the LabelCampo
        /// of each counted $$ListaCampi row. Errors reach the caller.
        /// </summary>
        public List<string> GetUnsecurityColumnsReports()
        {
            List<string> stringResult = new List<string>();
            string query = string.Format(@"select {0} from {1} where {2} not in (select {3} from {4} where {4}.{5} in (select {6} from {7} where {7}.{3} = {1}.{8}))",
                                           m_Application.DbProvider.ValidateName("LabelCampo"),
                                           m_Application.DbProvider.ValidateName("$$ListaCampi"),
                                           m_Application.DbProvider.ValidateName("NomeCampo"),
                                           m_Application.DbProvider.ValidateName("Name"),
                                           m_Application.DbProvider.ValidateName("$$S_Columns"),
                                           m_Application.DbProvider.ValidateName("TableID"),
                                           m_Application.DbProvider.ValidateName("ID"),
                                           m_Application.DbProvider.ValidateName("$$S_Tables"),
                                           m_Application.DbProvider.ValidateName("NomeTabella"));

            DataTable dataTable = m_Application.DbProvider.GetTableData(query);
            foreach (DataRow row in dataTable.Rows)
            {
                stringResult.Add(row[0].ToString());
            }

            return stringResult;
        }

        /// <summary>
        /// Lists the group and table names of each pair counted by CheckUnsecurityRows. It reuses
        /// the connection handling of GetClassesWithoutTablesReports.
        /// </summary>
        public List<string> GetUnsecuritySTablesReports()
        {
            List<string> stringResult = new List<string>();
            try
            {
                if (!m_Application.DbProvider.TransactionActive)
                    m_Application.DbProvider.OpenConnection();

                // The two Name columns are aliased GName and TName so that the reader can tell the
                // group name from the table name.
                var query = string.Format(@"select {0}.{1} as {7}, {2}.{1} as {8} from {0},{2} where {0}.{3} not in (select {4} from {5} where {6} = {2}.{3})",
                                                m_Application.DbProvider.ValidateName("$$S_Groups"),
                                                m_Application.DbProvider.ValidateName("Name"),
                                                m_Application.DbProvider.ValidateName("$$S_Tables"),
                                                m_Application.DbProvider.ValidateName("ID"),
                                                m_Application.DbProvider.ValidateName("GroupID"),
                                                m_Application.DbProvider.ValidateName("$$S_RowSecurity"),
                                                m_Application.DbProvider.ValidateName("TableID"),
                                                m_Application.DbProvider.ValidateName("GName"),
                                                m_Application.DbProvider.ValidateName("TName"));

                using (IDataReader reader = m_Application.DbProvider.ExecuteSelect(query))
                {
                    while (reader.Read())
                    {
                        // Each entry is the group name, then ][, then the table name; group Users
                        // and table T1 give Users][T1.
                        stringResult.Add(reader[reader.GetOrdinal("GName")].ToString() + "][" + reader[reader.GetOrdinal("TName")].ToString());
                    }
                    return stringResult;
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                if (!m_Application.DbProvider.TransactionActive)
                    m_Application.DbProvider.CloseConnection();
            }
        }

        /// <summary>
        /// Column counterpart of GetUnsecuritySTablesReports. It lists the group/column pairs
        /// counted by CheckUnsecuritySColumns, with the same connection handling.
        /// </summary>
        public List<string> GetUnsecuritySColumnsReports()
        {
            List<string> stringResult = new List<string>();
            try
            {
                if (!m_Application.DbProvider.TransactionActive)
                    m_Application.DbProvider.OpenConnection();

                var query = string.Format(@"select {0}.{1} as {7}, {2}.{1} as {8} from {0}, {2} where {0}.{3} not in (select {4} from {5} where {6} = {2}.{3})",
                                                m_Application.DbProvider.ValidateName("$$S_Groups"),
                                                m_Application.DbProvider.ValidateName("Name"),
                                                m_Application.DbProvider.ValidateName("$$S_Columns"),
                                                m_Application.DbProvider.ValidateName("ID"),
                                                m_Application.DbProvider.ValidateName("GroupID"),
                                                m_Application.DbProvider.ValidateName("$$S_ColumnSecurity"),
                                                m_Application.DbProvider.ValidateName("ColumnID"),
                                                m_Application.DbProvider.ValidateName("GName"),
                                                m_Application.DbProvider.ValidateName("CName"));

                using (IDataReader reader = m_Application.DbProvider.ExecuteSelect(query))
                {
                    while (reader.Read())
                    {
                        // Entries join the group and column names with ][, using the GName and
                        // CName aliases above. The entry carries no table name, so equal column
                        // names from different tables look alike.
                        stringResult.Add(reader[reader.GetOrdinal("GName")].ToString() + "][" + reader[reader.GetOrdinal("CName")].ToString());
                    }
                    return stringResult;
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                if (!m_Application.DbProvider.TransactionActive)
                    m_Application.DbProvider.CloseConnection();
            }
        }

        /// <summary>
        /// Lists the $$S_Tables names that CheckUnusedSecurityTables counts. Errors reach the
        /// caller.
        /// </summary>
        public List<string> GetUnusedSecurityTablesReports()
        {
            List<string> stringResult = new List<string>();
            string query = string.Format(@"select {0} from {1} where {0} not in (select {2} from {3})",
                                                 m_Application.DbProvider.ValidateName("Name"),
                                                 m_Application.DbProvider.ValidateName("$$S_Tables"),
                                                 m_Application.DbProvider.ValidateName("NomeTabella"),
                                                 m_Application.DbProvider.ValidateName("$$Lista"));

            DataTable dataTable = m_Application.DbProvider.GetTableData(query);
            foreach (DataRow row in dataTable.Rows)
            {
                stringResult.Add(row[0].ToString());
            }

            return stringResult;
        }

        /// <summary>
        /// Lists each $$S_Columns Name that matches no NomeCampo anywhere in $$ListaCampi. The
        /// comparison is against the fields of every table, not only the column's own table as in
        /// CheckUnusedSecurityColumns.
        /// </summary>
        public List<string> GetUnusedSecurityColumnsReports()
        {
            List<string> stringResult = new List<string>();
            string query = string.Format(@"select {0} from {1} where {0} not in (select {2} from {3})",
                                                 m_Application.DbProvider.ValidateName("Name"),
                                                 m_Application.DbProvider.ValidateName("$$S_Columns"),
                                                 m_Application.DbProvider.ValidateName("NomeCampo"),
                                                 m_Application.DbProvider.ValidateName("$$ListaCampi"));

            DataTable dataTable = m_Application.DbProvider.GetTableData(query);
            foreach (DataRow row in dataTable.Rows)
            {
                stringResult.Add(row[0].ToString());
            }

            return stringResult;
        }

        /// <summary>
        /// Returns no names. It reruns the count of CheckUnusedSecurityRows and returns it as a
        /// one-element list, for example a list holding 3, or an empty list when the command
        /// returns null.
        /// </summary>
        public List<string> GetUnusedSecurityRowsReports()
        {
            List<string> stringResult = new List<string>();
            object result = Command.ExecuteScalar(
                    string.Format("select count(*) from {0} where {1} not in (select {2} from {3}) or {4} not in (select {2} from {5})",
                        m_Application.DbProvider.ValidateName("$$S_RowSecurity"),
                        m_Application.DbProvider.ValidateName("TableID"),
                        m_Application.DbProvider.ValidateName("ID"),
                        m_Application.DbProvider.ValidateName("$$S_Tables"),
                        m_Application.DbProvider.ValidateName("GroupID"),
                        m_Application.DbProvider.ValidateName("$$S_Groups")
                    ));

            if (result != null)
            {
                stringResult.Add(result.ToString());
            }

            return stringResult;
        }

        /// <summary>
        /// Same as GetUnusedSecurityRowsReports for $$S_ColumnSecurity: the count of rows with a
        /// dangling ColumnID or GroupID, returned as a one-element list.
        /// </summary>
        public List<string> GetUnusedSecuritySColumnsReports()
        {
            List<string> stringResult = new List<string>();

            object result = Command.ExecuteScalar(
                    string.Format("select count(*) from {0} where {1} not in (select {2} from {3}) or {4} not in (select {2} from {5})",
                        m_Application.DbProvider.ValidateName("$$S_ColumnSecurity"),
                        m_Application.DbProvider.ValidateName("ColumnID"),
                        m_Application.DbProvider.ValidateName("ID"),
                        m_Application.DbProvider.ValidateName("$$S_Columns"),
                        m_Application.DbProvider.ValidateName("GroupID"),
                        m_Application.DbProvider.ValidateName("$$S_Groups")
                    ));

            if (result != null)
            {
                stringResult.Add(result.ToString());
            }

            return stringResult;
        }

        /// <summary>
        /// Lists the ORIGINAL_NAME of each document whose TYPE_ID matches no document type, the
        /// same rows CheckDocumentCatalog counts.
        /// </summary>
        public List<string> GetDocumentCatalogReports()
        {
            List<string> stringResult = new List<string>();
            string query = string.Format(@"select {0} from {1} where {2} not in (select {3} from {4})",
                                         m_Application.DbProvider.ValidateName("ORIGINAL_NAME"),
                                         m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENTS"),
                                         m_Application.DbProvider.ValidateName("TYPE_ID"),
                                         m_Application.DbProvider.ValidateName("ID"),
                                         m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_TYPES"));

            DataTable dataTable = m_Application.DbProvider.GetTableData(query);
            foreach (DataRow row in dataTable.Rows)
            {
                stringResult.Add(row[0].ToString());
            }

            return stringResult;
        }

        /// <summary>
        /// Builds the list from existence tests alone: each of the five named tables that exists in
        /// the database is listed, in this fixed order. It does not read MDBStructure.xml.
        /// </summary>
        public List<string> GetTablesReports()
        {
            List<string> stringResult = new List<string>();
            if (m_Application.DbProvider.TableExist("$$Charts"))
                stringResult.Add("$$Charts");
            if (m_Application.DbProvider.TableExist("$$S_AutoFilters"))
                stringResult.Add("$$S_AutoFilters");
            if (m_Application.DbProvider.TableExist("$$Redlines"))
                stringResult.Add("$$Redlines");
            if (m_Application.DbProvider.TableExist("$$MapLocations"))
                stringResult.Add("$$MapLocations");
            if (m_Application.DbProvider.TableExist("$$Alarms"))
                stringResult.Add("$$Alarms");
            return stringResult;
        }

        /// <summary>
        /// Lists the option names that CheckUnusedOptions counts, using the same inline patterns.
        /// This method is private, so it is reached only through GetReports.
        /// </summary>
        private List<string> GetUnusedOptionsReports()
        {
            List<string> stringResult = new List<string>();
            string query = string.Format(@"select {0} from {1} where {0} like '3wgis.Class.Order.%' or {0} like '3wgis.Service.Order.%' or {0} like 'DBViewer.%' or {0} = '3wGIS.DefaultTool' or {0} = '3wGIS.FullScreen' or {0} = '3wGIS.MapProvider' or {0} = '3wGIS.PanelType' or {0} = '3wGIS.ToobarImageSize'",
                                           m_Application.DbProvider.ValidateName("OptName"),
                                           m_Application.DbProvider.ValidateName("$$Options"));

            DataTable dataTable = m_Application.DbProvider.GetTableData(query);
            foreach (DataRow row in dataTable.Rows)
            {
                stringResult.Add(row[0].ToString());
            }

            return stringResult;
        }
        #endregion

        #region Fix methods
		/// <summary>
		/// Cancella servizi inesistenti
		/// </summary>
		
		public void FixUnusedServices()
		{
			// Deletes the $$CATEGORIAELEMENTO rows that CheckUnusedServices counts, those whose
			// CODE is the two-character CodificaElemento prefix of no $$Lista row. The table name
			// is passed to Delete unquoted, and the filter is built from validated names.
			m_Application.DbProvider.Delete("$$CATEGORIAELEMENTO",
				string.Format("{0} not in (select distinct left({1},2) from {2})",
					m_Application.DbProvider.ValidateName("CODE"),
					m_Application.DbProvider.ValidateName("CodificaElemento"),
					m_Application.DbProvider.ValidateName("$$Lista")
				));
		}

		/// <summary>
		/// Cancella classi inesistenti
		/// </summary>
		public void FixUnusedClasses()
		{
			// Deletes $$Lista rows whose two-character CodificaElemento prefix is no CODE in
			// $$CATEGORIAELEMENTO. Their $$ListaCampi rows stay in place until FixUnusedColumns
			// runs, which is why FixMDBStruct calls that method next.
			m_Application.DbProvider.Delete("$$Lista",
				string.Format("left({0},2) not in (select distinct {1} from {2})",
					m_Application.DbProvider.ValidateName("CodificaElemento"),
					m_Application.DbProvider.ValidateName("CODE"),
					m_Application.DbProvider.ValidateName("$$CATEGORIAELEMENTO")
				));
		}

		/// <summary>
		/// Cancella campi inesistenti
		/// </summary>
		public void FixUnusedColumns()
		{
			// Deletes $$ListaCampi rows whose NomeTabella is in no $$Lista row. When run after
			// FixUnusedClasses, it also removes the fields of the classes that call just deleted.
			m_Application.DbProvider.Delete("$$ListaCampi",
				string.Format("{0} not in (select {0} from {1})",
					m_Application.DbProvider.ValidateName("NomeTabella"),
					m_Application.DbProvider.ValidateName("$$Lista")
				));
		}

		/// <summary>
		/// Ricostruisce tabelle inesistenti nella security delle tabelle
		/// </summary>
		public void FixTablesSecurity()
		{
			// Delete excess rows
			m_Application.DbProvider.Delete("$$S_Tables",
				string.Format("{0} not in (select {1} from {2})",
					m_Application.DbProvider.ValidateName("Name"),
					m_Application.DbProvider.ValidateName("NomeTabella"),
					m_Application.DbProvider.ValidateName("$$Lista")
				));

			// Delete duplicate rows
			m_Application.DbProvider.Delete("$$S_Tables", 
				string.Format("{1} in (select {0}.{1} from {0} inner join (select min({1}) as {2}, {3} from {0} group by {3} having count(*) > 1) as {4} on {0}.{3} = {4}.{3} and {0}.{1} <> {4}.{2})",
					m_Application.DbProvider.ValidateName("$$S_Tables"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("_ID"),
					m_Application.DbProvider.ValidateName("Name"),
					m_Application.DbProvider.ValidateName("t2")
				));

			// Delete rows in S_RowSecurity without table in S_Tables
			m_Application.DbProvider.Delete("$$S_RowSecurity", 
				string.Format("{0} not in (select {1} from {2})",
					m_Application.DbProvider.ValidateName("TableID"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("$$S_Tables")
				));

			// Insert missing tables
			Command.ExecuteNonQuery(
				string.Format("insert into {0} ({1}) select distinct {2} from {3} where {2} not in (select {1} from {0})",
					m_Application.DbProvider.ValidateName("$$S_Tables"),
					m_Application.DbProvider.ValidateName("Name"),
					m_Application.DbProvider.ValidateName("NomeTabella"),
					m_Application.DbProvider.ValidateName("$$Lista")
				)); 

			// Insert rows for Administrators and Users groups
			Command.ExecuteNonQuery(
				string.Format("insert into {0} ({1}, {2}, {3}, {4})  select {5}.{6}, {7}.{6}, {13}, {13}  from {5}, {7} where {5}.{8} in ({9}, {10}) and {5}.{6} not in (select {11} from {0} where {12} = {7}.{6})",
					m_Application.DbProvider.ValidateName("$$S_RowSecurity"),
					m_Application.DbProvider.ValidateName("GroupID"),
					m_Application.DbProvider.ValidateName("TableID"),
					m_Application.DbProvider.ValidateName("AllowToCreate"),
					m_Application.DbProvider.ValidateName("AllowToDelete"),
					m_Application.DbProvider.ValidateName("$$S_Groups"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("$$S_Tables"),
					m_Application.DbProvider.ValidateName("Name"),
					m_Application.DbProvider.ValidateValue("Administrators"),
					m_Application.DbProvider.ValidateValue("Users"),
					m_Application.DbProvider.ValidateName("GroupID"),
					m_Application.DbProvider.ValidateName("TableID"),
					m_Application.DbProvider.ValidateValue(true)
				)); 

			// Insert rows for other groups
			Command.ExecuteNonQuery(
				string.Format("insert into {0} ({1}, {2}, {3}, {4}) select {5}.{10}, {6}.{10}, {13}, {13} from {5}, {6} where {5}.{7} not in ({8}, {9}) and {5}.{10} not in (select {11} from {0} where {12} = {6}.{10})",
					m_Application.DbProvider.ValidateName("$$S_RowSecurity"),
					m_Application.DbProvider.ValidateName("GroupID"),
					m_Application.DbProvider.ValidateName("TableID"),
					m_Application.DbProvider.ValidateName("AllowToCreate"),
					m_Application.DbProvider.ValidateName("AllowToDelete"),
					m_Application.DbProvider.ValidateName("$$S_Groups"),
					m_Application.DbProvider.ValidateName("$$S_Tables"),
					m_Application.DbProvider.ValidateName("Name"),
					m_Application.DbProvider.ValidateValue("Administrators"),
					m_Application.DbProvider.ValidateValue("Users"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("GroupID"),
					m_Application.DbProvider.ValidateName("TableID"),
					m_Application.DbProvider.ValidateValue(false)
				)); 
		}

		/// <summary>
		/// Ricostruisce tabelle inesistenti nella security delle colonne
		/// </summary>
		public void FixColumnsSecurity()
		{
			// Delete duplicate rows preserving only one
			m_Application.DbProvider.Delete("$$S_Columns", 
				string.Format("{1} in (select {0}.{1} from {0} inner join (select min({1}) as {1}, {2}, {3} from {0} group by {2}, {3} having count(*) > 1) as {4} on {0}.{2} = {4}.{2} and {0}.{3} = {4}.{3} and {0}.{1} <> {4}.{1})",
					m_Application.DbProvider.ValidateName("$$S_Columns"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("Name"),
					m_Application.DbProvider.ValidateName("TableID"),
					m_Application.DbProvider.ValidateName("t2")
				));

			// Delete columns that are not present in tables
			m_Application.DbProvider.Delete("$$S_Columns",
				string.Format("{1} not in (select {0}.{1} from {0}, {2}, {3} where {0}.{4} = {2}.{1} and {0}.{5} = {3}.{6} and {2}.{5} = {3}.{7})",
					m_Application.DbProvider.ValidateName("$$S_Columns"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("$$S_Tables"),
					m_Application.DbProvider.ValidateName("$$ListaCampi"),
					m_Application.DbProvider.ValidateName("TableID"),
					m_Application.DbProvider.ValidateName("Name"),
					m_Application.DbProvider.ValidateName("NomeCampo"),
					m_Application.DbProvider.ValidateName("NomeTabella")
				));

			// Delete columns security that refer to deleted tables 
			m_Application.DbProvider.Delete("$$S_ColumnSecurity", 
		        string.Format("{0} not in (select {1} from {2})" +
					       "or {3} not in (select {1} from {4})",
					m_Application.DbProvider.ValidateName("ColumnID"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("$$S_Columns"),
					m_Application.DbProvider.ValidateName("GroupID"),
					m_Application.DbProvider.ValidateName("$$S_Groups")
				));	
        
			// Insert missing columns
			Command.ExecuteNonQuery(string.Format("insert into {0} ({1}, {2}) select {3}.{7}, {4}.{6} from {3}, {4} where {3}.{2} = {4}.{5} and {4}.{6} not in (select {2} from {0} where {1} = {3}.{7})",
					m_Application.DbProvider.ValidateName("$$S_Columns"),
					m_Application.DbProvider.ValidateName("TableID"),
					m_Application.DbProvider.ValidateName("Name"),
					m_Application.DbProvider.ValidateName("$$S_Tables"),
					m_Application.DbProvider.ValidateName("$$ListaCampi"),
					m_Application.DbProvider.ValidateName("NomeTabella"),
					m_Application.DbProvider.ValidateName("NomeCampo"),
					m_Application.DbProvider.ValidateName("ID")
				));

			// Insert columns security for Administrators and Users groups
			Command.ExecuteNonQuery(string.Format(@"insert into {0} ({1}, {2}, {3}, {4}) select {5}.{6}, {7}.{6}, {20}, {20} from {5}, {7} where {5}.{8} in ({9}, {10}) and {7}.{8} not in  ({11},{12},{13},{14},{15},{16},{17},{18},{19}) and {5}.{6} not in (select {1} from {0} where {2} = {7}.{6})",
					m_Application.DbProvider.ValidateName("$$S_ColumnSecurity"),
					m_Application.DbProvider.ValidateName("GroupID"),
					m_Application.DbProvider.ValidateName("ColumnID"),
					m_Application.DbProvider.ValidateName("AllowToView"),
					m_Application.DbProvider.ValidateName("AllowToEdit"),
					m_Application.DbProvider.ValidateName("$$S_Groups"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("$$S_Columns"),
					m_Application.DbProvider.ValidateName("Name"),
					m_Application.DbProvider.ValidateValue("Administrators"),
					m_Application.DbProvider.ValidateValue("Users"),
					m_Application.DbProvider.ValidateValue("LowerLeftX"),
					m_Application.DbProvider.ValidateValue("LowerLeftY"),
					m_Application.DbProvider.ValidateValue("UpperRightX"),
					m_Application.DbProvider.ValidateValue("UpperRightY"),
					m_Application.DbProvider.ValidateValue("TurningAngle"),
					m_Application.DbProvider.ValidateValue("BlockName"),
					m_Application.DbProvider.ValidateValue("MapName"),
					m_Application.DbProvider.ValidateValue("Geometry"),
					m_Application.DbProvider.ValidateValue("Geometria"),
					m_Application.DbProvider.ValidateValue(true)
				));

			// Insert for other groups other columns
			Command.ExecuteNonQuery(string.Format(@"insert into {0} ({1}, {2}, {3}, {4}) select {5}.{6}, {7}.{6}, {20}, {20} from {5}, {7} where {5}.{8} not in ({9}, {10}) and {7}.{8} not in  ({11},{12},{13},{14},{15},{16},{17},{18},{19}) and {5}.{6} not in (select {1} from {0} where {2} = {7}.{6})",
					m_Application.DbProvider.ValidateName("$$S_ColumnSecurity"),
					m_Application.DbProvider.ValidateName("GroupID"),
					m_Application.DbProvider.ValidateName("ColumnID"),
					m_Application.DbProvider.ValidateName("AllowToView"),
					m_Application.DbProvider.ValidateName("AllowToEdit"),
					m_Application.DbProvider.ValidateName("$$S_Groups"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("$$S_Columns"),
					m_Application.DbProvider.ValidateName("Name"),
					m_Application.DbProvider.ValidateValue("Administrators"),
					m_Application.DbProvider.ValidateValue("Users"),
					m_Application.DbProvider.ValidateValue("LowerLeftX"),
					m_Application.DbProvider.ValidateValue("LowerLeftY"),
					m_Application.DbProvider.ValidateValue("UpperRightX"),
					m_Application.DbProvider.ValidateValue("UpperRightY"),
					m_Application.DbProvider.ValidateValue("TurningAngle"),
					m_Application.DbProvider.ValidateValue("BlockName"),
					m_Application.DbProvider.ValidateValue("MapName"),
					m_Application.DbProvider.ValidateValue("Geometry"),
					m_Application.DbProvider.ValidateValue("Geometria"),
					m_Application.DbProvider.ValidateValue(false)
				));

			// Insert map data columns for all groups
			Command.ExecuteNonQuery(string.Format(@"insert into {0} ({1}, {2}, {3}, {4}) select {5}.{6}, {7}.{6},{18}, {18} from {5}, {7} where {7}.{8} in  ({9},{10},{11},{12},{13},{14},{15},{16},{17}) and {5}.{6} not in (select {1} from {0} where {2} = {7}.{6})",
					m_Application.DbProvider.ValidateName("$$S_ColumnSecurity"),
					m_Application.DbProvider.ValidateName("GroupID"),
					m_Application.DbProvider.ValidateName("ColumnID"),
					m_Application.DbProvider.ValidateName("AllowToView"),
					m_Application.DbProvider.ValidateName("AllowToEdit"),
					m_Application.DbProvider.ValidateName("$$S_Groups"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("$$S_Columns"),
					m_Application.DbProvider.ValidateName("Name"),
					m_Application.DbProvider.ValidateValue("LowerLeftX"),
					m_Application.DbProvider.ValidateValue("LowerLeftY"),
					m_Application.DbProvider.ValidateValue("UpperRightX"),
					m_Application.DbProvider.ValidateValue("UpperRightY"),
					m_Application.DbProvider.ValidateValue("TurningAngle"),
					m_Application.DbProvider.ValidateValue("BlockName"),
					m_Application.DbProvider.ValidateValue("MapName"),
					m_Application.DbProvider.ValidateValue("Geometry"),
					m_Application.DbProvider.ValidateValue("Geometria"),
					m_Application.DbProvider.ValidateValue(false)
				));            
        }

        /// <summary>
        /// Deletes the $$S_ControlSecurity5 rows whose GroupID matches no group, clearing what
        /// CheckGroupsSecurity counts.
        /// </summary>
        public void FixGroupsSecurity()
        {
            
            m_Application.DbProvider.Delete("$$S_ControlSecurity5",
                                            string.Format("{0} not in (select {1} from {2})",
                                                          m_Application.DbProvider.ValidateName("GroupID"),
                                                          m_Application.DbProvider.ValidateName("ID"),
                                                          m_Application.DbProvider.ValidateName("$$S_Groups")
                                            ));
        }

        /// <summary>
        /// Deletes the $$S_ControlSecurity5 rows whose ControlID matches no control in
        /// $$T_Controls5, clearing what CheckControlsSecurity counts.
        /// </summary>
        public void FixControlsSecurity()
        {
            
            m_Application.DbProvider.Delete("$$S_ControlSecurity5",
                                            string.Format("{0} not in (select {1} from {2})",
                                                          m_Application.DbProvider.ValidateName("ControlID"),
                                                          m_Application.DbProvider.ValidateName("ID"),
                                                          m_Application.DbProvider.ValidateName("$$T_Controls5")
                                            ));
        }

        /// <summary>
        /// Inserts a row with AllowToView 0 for every group/control pair that has none, finding the
        /// pairs exactly as CheckMissingControlsSecurity does. Stored rows and their AllowToView
        /// values are untouched, and a second run adds nothing. This statement runs through
        /// DbProvider.ExecuteCommand rather than the shared Command.
        /// </summary>
        public void FixMissingControlsSecurity()
        {
            m_Application.DbProvider.ExecuteCommand(string.Format("insert into {0} ({1},{2},{3}) select x.{1}, x.{2}, 0 as {3} from (select g.{4} as {1}, c.{4} as {2} from {5} g, {6} c) x left outer join {0} as cs on cs.{1} = x.{1} and cs.{2} = x.{2} where cs.{2} is null",
                    m_Application.DbProvider.ValidateName("$$S_ControlSecurity5"),
                    m_Application.DbProvider.ValidateName("GroupID"),
                    m_Application.DbProvider.ValidateName("ControlID"),
                    m_Application.DbProvider.ValidateName("AllowToView"),
                    m_Application.DbProvider.ValidateName("ID"),
                    m_Application.DbProvider.ValidateName("$$S_Groups"),
                    m_Application.DbProvider.ValidateName("$$T_Controls5")));
        }

        /// <summary>
        /// For every non-data class, makes sure the seven map columns exist on its table. When
        /// $$ExportToMapGuide has rows for the class code, it then copies coordinates into those
        /// columns through ImportDataToClasses. RollbackMapDataChanges removes the same seven
        /// columns.
        /// </summary>
        public void ImportMapDataToClasses()
        {
			foreach (MDBClass Class in m_Application.GetAllClasses())
			{
				if (Class.Type == EClassType.Data)
					continue; 

				// Collects the codes found in $$ExportToMapGuide; only the number of entries
				// matters below.
				System.Collections.ArrayList Tables = new System.Collections.ArrayList();
				// Because the filter requires CodificaElemento to equal the class code, the query
				// returns at most one distinct value, the code itself. For code 12 with three
				// export rows, it yields one row holding 12.
				var query = string.Format(@"select distinct {0} from {1} where {0} = {2}",
						              m_Application.DbProvider.ValidateName("CodificaElemento"),
						              m_Application.DbProvider.ValidateName("$$ExportToMapGuide"),
						              m_Application.DbProvider.ValidateValue(Class.Code));

				foreach (DataRow dataRow in m_Application.DbProvider.GetTableData(query).Rows)
				{
					string tablename = dataRow[0].ToString();
					// The code is kept only when no database table has that name, so a class whose
					// code is also a table name triggers no import.
					if (!m_Application.DbProvider.TableExist(tablename))
						Tables.Add(tablename);
				}

				if (Class != null)
				{
					// Every column created for this class is placed in a new column group named
					// MapData.
					MDBColumnGroup mapData = new MDBColumnGroup(m_Application, "MapData");
					// Each column is created only if GetColumns lacks it, so rerunning the import
					// does not duplicate columns. The four coordinates and TurningAngle are Float
					// of size 10; MapName and BlockName are Char of size 255. The last three
					// constructor flags are passed as true.
					MDBColumn column = Class.GetColumns()["LowerLeftX"];
					if (column == null)
					{	column = new MDBColumn("LowerLeftX", "LowerLeftX", "LowerLeftX", "", "", EColumnVisualizationType.Text, EColumnDataType.Float, mapData, 10, true, true, true);
					Class.Table.CreateColumn(column);}

					column = Class.GetColumns()["LowerLeftY"];
					if (column == null)
					{column = new MDBColumn("LowerLeftY", "LowerLeftY", "LowerLeftY", "", "", EColumnVisualizationType.Text, EColumnDataType.Float, mapData, 10, true, true, true);
					Class.Table.CreateColumn(column);}

					column = Class.GetColumns()["UpperRightX"];
					if (column == null)
					{column = new MDBColumn("UpperRightX", "UpperRightX", "UpperRightX", "", "", EColumnVisualizationType.Text, EColumnDataType.Float, mapData, 10, true, true, true);
					Class.Table.CreateColumn(column);}

					column = Class.GetColumns()["UpperRightY"];
					if (column == null)
					{column = new MDBColumn("UpperRightY", "UpperRightY", "UpperRightY", "", "", EColumnVisualizationType.Text, EColumnDataType.Float, mapData, 10, true, true, true);
					Class.Table.CreateColumn(column);}

					column = Class.GetColumns()["TurningAngle"];
					if (column == null)
					{column = new MDBColumn("TurningAngle", "TurningAngle", "TurningAngle", "", "", EColumnVisualizationType.Text, EColumnDataType.Float, mapData, 10, true, true, true);
					Class.Table.CreateColumn(column);}

					column = Class.GetColumns()["MapName"];
					if (column == null)
					{column = new MDBColumn("MapName", "MapName", "MapName", "", "", EColumnVisualizationType.Text, EColumnDataType.Char, mapData, 255, true, true, true);
					Class.Table.CreateColumn(column);}

					column = Class.GetColumns()["BlockName"];
					if (column == null)
					{column = new MDBColumn("BlockName", "BlockName", "BlockName", "", "", EColumnVisualizationType.Text, EColumnDataType.Char, mapData, 255, true, true, true);
					Class.Table.CreateColumn(column);}
				}

				// Imports data only when the code had export rows. The column creation above
				// happens for every non-data class either way.
				if (Tables.Count > 0)
					ImportDataToClasses(Class.Table);
			}
		}

		/// <summary>
		/// Copies X, Y, UR_X, UR_Y, Angle and NomeBlk from $$ExportToMapGuide into the class
		/// table's map columns and sets MapName to Default. Rows match when the class key columns,
		/// joined by FormKeyToExport into one comma-separated expression, equal KeyValues and
		/// CodificaElemento equals the class code.
		/// </summary>
		public void ImportDataToClasses(MDBTable ClassTable)
		{               		

			string sql = string.Empty;

			// The MSAccess provider gets the UPDATE ... INNER JOIN ... SET form, with the join
			// condition in ON. Other providers get UPDATE ... SET ... FROM ... INNER JOIN, with
			// the code test in WHERE. Both forms set the same seven columns.
			if (m_Application.DbProvider.DbProvider == EAvailableProvider.MSAccess)
			{
				// In this form the key expression and the class-code test both sit in the ON
				// clause, and the SET list follows the join.
				sql = string.Format(@"UPDATE {0} inner JOIN {1} ON ({2} = {1}.{3} and {1}.{4} = {5} )  SET {6} = {1}.{7}, {8} = {1}.{9}, {10} = {1}.{11} ,{12}= {1}.{13}, {14} = {1}.{15}, {16} = {1}.{17}, {18}= {19}",
				m_Application.DbProvider.ValidateName(ClassTable.Name),
				m_Application.DbProvider.ValidateName("$$ExportToMapGuide"),
		        FormKeyToExport(ClassTable),
				m_Application.DbProvider.ValidateName("KeyValues"),
		        m_Application.DbProvider.ValidateName("CodificaElemento"),
				m_Application.DbProvider.ValidateValue(ClassTable.GetClass().Code),
		        m_Application.DbProvider.ValidateName("LowerLeftX"),
		        m_Application.DbProvider.ValidateName("X"),
				m_Application.DbProvider.ValidateName("LowerLeftY"),
		        m_Application.DbProvider.ValidateName("Y"),
				m_Application.DbProvider.ValidateName("UpperRightX"),
				m_Application.DbProvider.ValidateName("UR_X"),
				m_Application.DbProvider.ValidateName("UpperRightY"),
				m_Application.DbProvider.ValidateName("UR_Y"),
				m_Application.DbProvider.ValidateName("TurningAngle"),
				m_Application.DbProvider.ValidateName("Angle"),
				m_Application.DbProvider.ValidateName("BlockName"),
                m_Application.DbProvider.ValidateName("NomeBlk"),
                m_Application.DbProvider.ValidateName("MapName"),
                m_Application.DbProvider.ValidateValue("Default"));
			}
			else
			{ 
				// Here the key expression is placeholder 16 in the join and the class code is
				// placeholder 19 in WHERE. The target columns on the left of SET are not qualified
				// by table.
				sql = string.Format(@"UPDATE {0} SET {1} = {2}.{3}, {4} = {2}.{5}, {6} = {2}.{7} ,{8}= {2}.{9}, {10} = {2}.{11}, {12} = {2}.{13}, {14} = {15}  FROM {0}  INNER JOIN {2} ON {16} = {2}.{17} WHERE {2}.{18} = {19}",
					m_Application.DbProvider.ValidateName(ClassTable.Name),
					m_Application.DbProvider.ValidateName("LowerLeftX"),
			        m_Application.DbProvider.ValidateName("$$ExportToMapGuide"),
			        m_Application.DbProvider.ValidateName("X"),
					m_Application.DbProvider.ValidateName("LowerLeftY"),
			        m_Application.DbProvider.ValidateName("Y"),
					m_Application.DbProvider.ValidateName("UpperRightX"),
					m_Application.DbProvider.ValidateName("UR_X"),
					m_Application.DbProvider.ValidateName("UpperRightY"),
					m_Application.DbProvider.ValidateName("UR_Y"),
					m_Application.DbProvider.ValidateName("TurningAngle"),
					m_Application.DbProvider.ValidateName("Angle"),
					m_Application.DbProvider.ValidateName("BlockName"),
                    m_Application.DbProvider.ValidateName("NomeBlk"),
                    m_Application.DbProvider.ValidateName("MapName"),
                    m_Application.DbProvider.ValidateValue("Default"),
                    FormKeyToExport(ClassTable),                                
                    m_Application.DbProvider.ValidateName("KeyValues"),
			        m_Application.DbProvider.ValidateName("CodificaElemento"),
                    m_Application.DbProvider.ValidateValue(ClassTable.GetClass().Code));
			}
            // Runs once per class table through the shared command. Class table rows without a
            // matching export row keep their values, because the join is an inner join.
            Command.ExecuteNonQuery(sql);
		}

		/// <summary>
		/// Deletes the seven map columns from every class that has them, data classes included.
		/// Each column is looked up again before Delete, so classes that lack some of the columns
		/// pass without error.
		/// </summary>
		public void RollbackMapDataChanges()
		{
			foreach (MDBClass Class in m_Application.GetAllClasses())
			{
				if (Class.GetColumns()["LowerLeftX"] != null)
					Class.GetColumns()["LowerLeftX"].Delete();
				if (Class.GetColumns()["LowerLeftY"] != null)
					Class.GetColumns()["LowerLeftY"].Delete();
				if (Class.GetColumns()["UpperRightX"] != null)
					Class.GetColumns()["UpperRightX"].Delete();
				if (Class.GetColumns()["UpperRightY"] != null)
					Class.GetColumns()["UpperRightY"].Delete();
				if (Class.GetColumns()["TurningAngle"] != null)
					Class.GetColumns()["TurningAngle"].Delete();
				if (Class.GetColumns()["BlockName"] != null)
					Class.GetColumns()["BlockName"].Delete();
				if (Class.GetColumns()["MapName"] != null)
					Class.GetColumns()["MapName"].Delete();
			}
		}

		/// <summary>
		/// Assegna la tipologia "unknown" ai documenti con tipologia inesistente
		/// </summary>
		public void FixDocumentCatalog()
		{
			// Collects the ID of every document type named unknown. If there is none, the loop
			// below runs zero times and no document changes.
			List<string> unknownTypes = new List<string>();
			string query = string.Format("select {0} from {1} where {2} = {3} ",
				m_Application.DbProvider.ValidateName("ID"),
				m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_TYPES"),
				m_Application.DbProvider.ValidateName("NAME"),
				m_Application.DbProvider.ValidateValue("unknown"));

			foreach (DataRow row in m_Application.DbProvider.GetTableData(query).Rows)
			{
				unknownTypes.Add(row[0].ToString());
			}

			// The first update sets every orphaned TYPE_ID to the first collected ID. Later
			// iterations find no orphans left, since that ID exists in $$DOCCAT_DOCUMENT_TYPES,
			// and change nothing. If the query returns 5 and then 8, all orphans get 5.
			foreach (string typeId in unknownTypes)
			{
				Command.ExecuteNonQuery(
					string.Format("update {0} set {1} = {2}  where {3} not in (select {4} from {5})",
						m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENTS"),
						m_Application.DbProvider.ValidateName("TYPE_ID"),
						m_Application.DbProvider.ValidateValue(typeId),
						m_Application.DbProvider.ValidateName("TYPE_ID"),
						m_Application.DbProvider.ValidateName("ID"),
						m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_TYPES")
					));
			}
		}

		/// <summary>
		/// Inserisce i permessi mancanti per ogni gruppo su ogni categoria di documenti
		/// </summary>
		public void FixDocumentSecurity()
		{
			// Cross-joins $$S_Groups with $$DOCCAT_DOCUMENT_CATEGORIES into q, one candidate row
			// per group and category with PERMISSION_ID 1. It then left-joins the authority table
			// and keeps only pairs that have no row yet. Existing permissions are never changed; 4
			// groups and 3 categories with 10 stored pairs insert 2 rows.
			string sql = string.Format(@"insert into {0}
                                         ( {1}, {2}, {3} )
                                         ( 
                                           select q.* from (
                                             SELECT {5}.{4} as {1},
                                                    {6}.{4} as {2},
                                                    1       as {3}
                                             FROM {5}, {6}
                                             ) as q
                                           left join {0}
                                             on  q.{1} = {0}.{1}
                                             and q.{2} = {0}.{2}
                                           where {0}.{1} is null
                                         )",
				m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY"),
				m_Application.DbProvider.ValidateName("GROUP_ID"),
				m_Application.DbProvider.ValidateName("CATEGORY_ID"),
				m_Application.DbProvider.ValidateName("PERMISSION_ID"),
				m_Application.DbProvider.ValidateName("ID"),
				m_Application.DbProvider.ValidateName("$$S_Groups"),
				m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_CATEGORIES"));
			Command.ExecuteNonQuery(sql);
		}
		#endregion

		/// <summary>
		/// Removes orphans in dependency order: services without classes, then classes without
		/// services, then fields whose class table is gone. It always returns true, and a failing
		/// delete surfaces as an exception.
		/// </summary>
		public bool FixMDBStruct()
		{
			//Struttura
			FixUnusedServices();
			FixUnusedClasses();
			FixUnusedColumns();
			
			return true;
		}

		/// <summary>
		/// FixColumnsSecurity runs first. It keeps the lowest ID among duplicate $$S_Columns rows
		/// and deletes rows not matched to a $$ListaCampi field through $$S_Tables. It then drops
		/// $$S_ColumnSecurity rows with a dangling column or group and adds missing columns.
		/// Administrators and Users get view and edit rights on ordinary columns; other groups get
		/// none, and all groups get none on the nine map and geometry column names. Always returns
		/// true; errors propagate.
		/// </summary>
		public bool FixMDBSecurity()
		{
			//Security
			FixColumnsSecurity();
			// Deletes $$S_Tables rows absent from $$Lista, keeps the lowest ID among rows with the
			// same Name, and drops $$S_RowSecurity rows left without a table. It then adds the
			// missing $$Lista tables and gives Administrators and Users create and delete rights
			// on them; other groups get none.
			FixTablesSecurity();
			// Adds only the missing group/category permissions, each with PERMISSION_ID 1.
			FixDocumentSecurity();
			FixGroupsSecurity();
			FixControlsSecurity();
			// Inserts rows with AllowToView 0 for the group/control pairs still uncovered after
			// the two deletes above.
			FixMissingControlsSecurity();
			return true;
		}

		/// <summary>
		/// Reassigns documents whose type is missing to an unknown type; always returns true.
		/// </summary>
		public bool FixMDBDocuments()
		{
			//Documenti
			FixDocumentCatalog();
			return true;
		}

		/// <summary>
		/// Creates what MDBStructure.xml lists for the current schema: missing columns on existing
		/// tables, and whole missing tables, which are then seeded from NM_Fill.xml. Any exception
		/// returns false. Changes already made stay in place, since nothing here rolls them back.
		/// </summary>
		public bool FixTables()
		{
			try
			{
				Stream MDBStructure = Assembly.GetExecutingAssembly().GetManifestResourceStream("TelneVia.MDBStructure.xml");
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.Load(MDBStructure);
                // Same XPath as CheckTables, so the two methods agree on which tables and columns
                // are expected.
                XmlNodeList xmlTables = xmlDocument.DocumentElement.SelectNodes("Schema[@Name='" + m_XmlSchema + "']/Tables/*");
				foreach( XmlNode xmlTable in xmlTables)
				{
					string tableName = xmlTable.Attributes["Name"].Value;
                    // TableExist is checked first, so GetTable is called only for tables present
                    // in the database. Otherwise table stays null and the table is treated as new.
                    MDBTable table = m_Application.DbProvider.TableExist(tableName) ? m_Application.GetTable(tableName, false) : null;
					// Collects column definitions only for a new table, so that the table can be
					// created in one call below.
					MDBColumns columns = new MDBColumns();

					bool newTable = true;
					if(table!=null)
					{
						newTable = false;
					}

					//Per ogni colonna presente nella tabella controllo la sua esistenza
					foreach (XmlNode xmlColumn in xmlTable.ChildNodes)
					{
						if(xmlColumn.NodeType == XmlNodeType.Element)
						{
							//Se la colonna non esiste la creo
							if (!newTable)
							{ 
								// For an existing table, each missing column is created at once,
								// with one CreateColumn call per column.
								if (table.GetColumns()[xmlColumn.Attributes["Name"].Value] == null)
								{
									table.CreateColumn(CreateColumnDefinition(xmlColumn));
								}
							}
							else
								columns.Add(CreateColumnDefinition(xmlColumn));
						}
					}

                    if (newTable)		
                    {
						// Creates the table from the collected definitions, then reloads it from
						// the application so the seeding below has a data provider to add rows
						// through.
						MDBTable.CreateTable(m_Application,tableName,columns,false);
						table=m_Application.GetTable(tableName,false);

						//Aggiungo le righe per generare la matrice dei tipi
						Stream NMFillStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TelneVia.NM_Fill.xml");
						XmlDocument NMFillDocument = new XmlDocument();
                        NMFillDocument.Load(NMFillStream);
                        // Seed rows come from the Rows children of the matching Table element
                        // under the NM_Type element named after the schema. A table not listed
                        // there gets no rows.
                        string xPath = string.Format("NM_Type[@Name='{0}']/Tables/Table[@Name='{1}']/Rows/*", m_XmlSchema, tableName);
                        XmlNodeList NMFillRows = NMFillDocument.DocumentElement.SelectNodes(xPath);
						foreach (XmlNode xmlRow in NMFillRows)
						{
							MDBTableRow row = table.DataProvider.NewRow();
							foreach (XmlAttribute attribute in xmlRow.Attributes)
							{
								// Every attribute of a row element becomes a column value, keyed
								// by attribute name and passed as the attribute's string. A row
								// element with attributes ID and Name gives values for columns ID
								// and Name.
								row[attribute.Name] = attribute.Value;
							}
							// Each seeded row is written with its own Update call.
							row.Update();
						}
					}
				}
                return true;
            }
            catch
            {
                return false;
			}
		}

        /// <summary>
        /// For each $$MENU row, rebuilds the comma-separated UserAuthorization list, keeping only
        /// group IDs known to Security.UserGroups. The list is written back when an ID was dropped.
        /// A missing $$MENU table is not an error and returns true.
        /// </summary>
        public bool FixMenu()
        {
            try
            {
                if (m_Application.DbProvider.TableExist("$$MENU"))
                {
                    // Loads every menu row into memory first; the updates are then issued while
                    // iterating this in-memory copy.
                    DataTable table = m_Application.DbProvider.GetTableData(
                        string.Format("SELECT * FROM {0}",
                            m_Application.DbProvider.ValidateName("$$MENU")
                        ));

                    bool modified = false;
                    foreach (DataRow row in table.Rows)
                    {
                        string userAuthorization = "";
                        // Splitting 1,4,9 on commas gives 1, 4 and 9. If group 4 no longer exists,
                        // the kept string is 1,9 followed by a comma, which is trimmed before the
                        // update.
                        foreach (string gid in row["UserAuthorization"].ToString().Split(new char[] { ',' }))
                        {
                            // int.Parse throws on any part that is not a number, including the
                            // empty part of an empty UserAuthorization. The catch below turns that
                            // into false, and rows updated earlier stay updated.
                            if (this.m_Application.Security.UserGroups.GetItemById(int.Parse(gid)) != null)
                                userAuthorization += gid + ",";
                            else
                                modified = true;
                        }
                        // The row is located by its ID value passed through ValidateValue, while
                        // the ID column name is written unquoted.
                        if (modified)
                            m_Application.DbProvider.ExecuteCommand(
                                string.Format("UPDATE {0} SET {1}={2} WHERE {3}",
                                    m_Application.DbProvider.ValidateName("$$MENU"),
                                    m_Application.DbProvider.ValidateName("UserAuthorization"),
                                    m_Application.DbProvider.ValidateValue(userAuthorization.TrimEnd(new char[] { ',' })),
                                    "ID = " + m_Application.DbProvider.ValidateValue(row["ID"])
                                ));
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes from $$Options the same names that CheckUnusedOptions counts: three LIKE
        /// prefixes ending in % and five exact names. Here the patterns go through ValidateValue.
        /// Returns false on any exception instead of throwing.
        /// </summary>
        public bool FixUnusedOptions()
        {

            // verifica attuale: verifica che non ci siano opzioni targate 3wGIS.Class.Order / DBViewer / 3wGIS.Service.Order

            // Le options da rimuovere sono: 3wGIS.DefaultTool, 3wGIS.FullScreen, 3wGIS.MapProvider, 3wGIS.PanelType, 3wGIS.ToobarImageSize, 3wGIS.Class.Order.%, 3wGIS.Service.Order.%, DBViewer.%

            try
            {
                DbBaseProvider provider = m_Application.DbProvider;
                string filter = string.Format("{0} like {1} or {0} like {2} or {0} like {3} or {0} = {4} or {0} = {5} or {0} = {6} or {0} = {7} or {0} = {8}", provider.ValidateName("OptName"),
                                                                                                             provider.ValidateValue("3wgis.Class.Order.%"),
                                                                                                             provider.ValidateValue("3wgis.Service.Order.%"),
                                                                                                             provider.ValidateValue("DBViewer.%"),
                                                                                                             provider.ValidateValue("3wGIS.DefaultTool"),
                                                                                                             provider.ValidateValue("3wGIS.FullScreen"),
                                                                                                             provider.ValidateValue("3wGIS.MapProvider"),
                                                                                                             provider.ValidateValue("3wGIS.PanelType"),
                                                                                                             provider.ValidateValue("3wGIS.ToobarImageSize"));
                // Delete receives the raw table name, while the filter is already built from
                // validated pieces.
                m_Application.DbProvider.Delete("$$Options", filter);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Turns one column element from MDBStructure.xml into an MDBColumn. The Name, Type,
        /// Nullable, AutoIncrement, PrimaryKey and Unique attributes are required; Size is read
        /// only for Char and VarChar.
        /// </summary>
        private MDBColumn CreateColumnDefinition(XmlNode xmlColumn)
        {
            string name = xmlColumn.Attributes["Name"].Value;
            EColumnDataType type = EColumnDataType.Char;
            int size = 0;
            // Several type names share one data type: Char and VarChar both become Char, and
            // Boolean becomes Int like Integer. An unrecognised name keeps the initial Char type
            // with size 0.
            switch (xmlColumn.Attributes["Type"].Value)
            {
                case "Char":
                case "VarChar":
                    type = EColumnDataType.Char;
                    // Size must parse as an integer; VarChar with Size 50 gives a Char column of
                    // size 50. All other types keep size 0.
                    size = int.Parse(xmlColumn.Attributes["Size"].Value);
                    break;
                case "Memo":
                    type = EColumnDataType.Memo;
                    break;
                case "Boolean":
                case "Integer":
                    type = EColumnDataType.Int;
                    break;
                case "Float":
                    type = EColumnDataType.Float;
                    break;
                case "Date":
                    type = EColumnDataType.DateTime;
                    break;
                case "Geometry":
                    type = EColumnDataType.SqlGeometry;
                    break;
            }


            // bool.Parse accepts only the text true or false, in any letter case, and throws
            // FormatException for anything else.
            bool nullable = bool.Parse(xmlColumn.Attributes["Nullable"].Value);
            bool autoInc = bool.Parse(xmlColumn.Attributes["AutoIncrement"].Value);
            bool primaryKey = bool.Parse(xmlColumn.Attributes["PrimaryKey"].Value);
            bool unique = bool.Parse(xmlColumn.Attributes["Unique"].Value);

            return new MDBColumn(name, type, size, autoInc, primaryKey, nullable, unique);
        }

        /// <summary>
        /// Builds a SQL expression that joins the class key columns with commas, matched against
        /// KeyValues in ImportDataToClasses. For keys A and B of table T it gives T.A +','+ T.B,
        /// each name as ValidateName renders it. A single key gives just T.A, and no keys give an
        /// empty string.
        /// </summary>
        private string FormKeyToExport(MDBTable Table)
        {
              MDBColumns columns =  Table.GetClass().GetKeyColumns();

              string result = string.Empty;
              if (columns.Count > 0)
              {
                  for (int i = 0; i < columns.Count; i++)
                  {
                      // The separator is SQL concatenation around a comma literal. It is cleared
                      // for the first column so the expression does not begin with an operator.
                      string addiction = " +','+ ";
                      MDBColumn column = columns[i];
                      if (i == 0)
                      {
                          addiction = "";
                      }
                      result += addiction + m_Application.DbProvider.ValidateName(Table.Name) + "." + m_Application.DbProvider.ValidateName(column.Name);
                  }
              }

            return result;

        }

        /// <summary>
        /// Turns a comma-separated KeyValues string back into a filter on the class key columns,
        /// pairing the i-th value with the i-th key. Values 7,3 for keys A and B give A=7 and B=3,
        /// with names and values as ValidateName and ValidateValue render them.
        /// </summary>
        private string FormKeyFilter(string KeyValues, MDBTable Table)
        {
            MDBColumns keys = Table.GetClass().GetKeyColumns();

            // There must be at least as many values as keys. Fewer values make values[i] throw
            // IndexOutOfRangeException, and extra values are ignored.
            string[] values = KeyValues.Split(new char[] { ',' });

            string filter = string.Empty;
            
            for (int i = 0; i < keys.Count; i++)
            {
                MDBColumn key = keys[i];
                // Each clause ends with " and ", which the return statement trims from the last
                // clause.
                filter += string.Format("{0}{1} and ", 
                            MDBUtilities.ValidateName(key.Name, m_Application),(values[i]==null) ? "is "+ MDBUtilities.ValidateValue(values[i], key) :"=" + MDBUtilities.ValidateValue(values[i], key));
            }

            // Removes the final five-character " and ". With no key columns the filter is empty,
            // Remove receives -5, and it throws ArgumentOutOfRangeException.
            return filter.Remove(filter.Length - " and ".Length);
        }

    }
    }
