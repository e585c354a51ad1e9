/*
 * Builds SQL text for CERD data and runs it either through p_app.DbProvider.GetTableData, which
 * returns a DataTable, or through Load_FromQuery into an MDB_DBClassList. Get_Query_Conferimenti
 * only returns its text, and GetEcocentriAbilitati can instead filter a table the caller passes
 * in. All methods are static and hold no shared state, so they can be called in any order. Single
 * argument values go through p_app.Vv before entering the text, while comma-separated comuni lists
 * are placed inside IN (...) as given.
 */
using Dapper;
using TelneVia;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace TelneVia.DBClasses.cerd
{
#region [DBClasses]

	/// <summary>
	/// Row type for Q_OPERATORI_CERD. caricaComboUtenteRif fills it from a query that selects only
	/// id and a composed descrizione, so Titolo is not among its columns there. Unlike the table
	/// classes, it has no constructor that loads by id.
	/// </summary>
	[MDB_DBClass_Def(TableName = "Q_OPERATORI_CERD")]
	public class MDB_Q_OPERATORI_CERD : MDB_DBClass
	{

		[MDB_DBColumn]
		public int ID {get; set;}

		[MDB_DBColumn(Size=50)]
		public string DESCRIZIONE {get; set;}

		[MDB_DBColumn(Size=511)]
		public string Titolo {get; set;}

		public MDB_Q_OPERATORI_CERD() : base() {
		}

		public MDB_Q_OPERATORI_CERD(MDBApplication p_Application) : base(p_Application) 
		{
			Initialize(this);
		}
	}

	#endregion



	public static class MDB_cerd_Utilities
	{		
		/// <summary>
		/// Returns the SQL for non-deleted conferimenti without running it. When p_AuthComuni is
		/// set, the rows are limited to p_CommaSeparated_ComuniAbilitati, which must already read
		/// as the contents of an SQL IN list.
		/// </summary>
		public static string Get_Query_Conferimenti(MDBApplication p_app, string p_userAuth, bool p_AuthComuni, string p_CommaSeparated_ComuniAbilitati)
		{
			StringBuilder l_sSQL = new StringBuilder();
			// The name from Vn("$Comuni") fills both {0} slots and the filter below. Inner joins
			// drop conferimenti that have no matching rifiuto, impianto, comune or category. Left
			// joins keep those without a contract or utenza, leaving TIPO null. A code C with
			// description D gives '[C] D', and a null eliminato counts as 0.
			l_sSQL.AppendFormat(@"select id_conferimento
								,id_servizio
								,cerd_conferimenti.id_contratto
								,cod_transponder
								,data
								,cerd_conferimenti.quantita
								,'[' + cerd_conferimenti.codice_cer + '] ' + cerd_rifiuti.descrizione as codice_cer_descrizione
								,segnalazione
								,identificativo
								,cerd_conferimenti.id_cerd_impianto as id_cerd_impianto
								,targa
								,id_operatore
								,sessione
								,cod_contenitore
								,desccomune
								,colore
								,cerd_categorie_rifiuto.nome as nome_categoria
								,cerd_rifiuti.id_cerd_categoria_rifiuto
								,utenze.TIPO
								,codice_cer_codifica
								,codice_interno
								from cerd_conferimenti
									join cerd_rifiuti on cerd_conferimenti.codice_cer = cerd_rifiuti.codice_cer
									join cerd_impianto on cerd_conferimenti.id_cerd_impianto = cerd_impianto.id_cerd_impianto
									join {0} on cerd_impianto.codecomune = {0}.codecomune
									join cerd_categorie_rifiuto on cerd_rifiuti.id_cerd_categoria_rifiuto = cerd_categorie_rifiuto.id
									left join contratti on cerd_conferimenti.id_contratto = contratti.id_contratto
									left join utenze on utenze.id_utenza = contratti.id_utenza
								where isnull(cerd_conferimenti.eliminato, 0) = 0", p_app.Vn("$Comuni"));

			if (p_AuthComuni)
			{
				// An empty list appends 1=0, so the query returns no rows instead of building an
				// empty IN (). The text above ends without a newline, so each appended clause
				// starts with a space.
				if (string.IsNullOrEmpty(p_CommaSeparated_ComuniAbilitati)) l_sSQL.AppendLine(" and 1=0 ");
				else l_sSQL.AppendFormat(" and {0}.codecomune in ({1})", p_app.Vn("$Comuni"), p_CommaSeparated_ComuniAbilitati);
			}
			return l_sSQL.ToString();
		}

		/// <summary>
		/// Lists the impianti whose access rules cover the address given as comune, via and civico,
		/// one entry per impianto. If civico is empty or GetNumberFromString yields no number, the
		/// list is empty. When p_tb_Accessi is null the rules are queried; otherwise the caller's
		/// table is filtered and must carry every column read below.
		/// </summary>
		public static List<MDB_cerd_ecocentri_abilitati> GetEcocentriAbilitati(MDBApplication p_app, DataTable p_tb_Accessi
			, string p_comuneUtenza, string p_viaUtenza, string p_Civico)
		{
			List<MDB_cerd_ecocentri_abilitati> ecocentriabilitati = new List<MDB_cerd_ecocentri_abilitati>();
			if (string.IsNullOrEmpty(p_Civico)) return ecocentriabilitati;
			int? iCivico = MDBUtilities.GetNumberFromString(p_Civico);
			if (! iCivico.HasValue) return ecocentriabilitati;

			if (p_tb_Accessi == null)
			{
				StringBuilder l_sSQL = new StringBuilder();
				l_sSQL.AppendLine("select cerd_impianto.id_cerd_impianto,cerd_impianto.memo,cerd_impianto.id_gestore_esterno,[$Comuni].DescComune as comune_ecocentro,[$Vie].DescVia as via_ecocentro,cerd_gestione_accessi.filtrocivici ");
				l_sSQL.AppendLine("from cerd_gestione_accessi");
				l_sSQL.AppendLine("join cerd_impianto on cerd_impianto.id_cerd_impianto = cerd_gestione_accessi.id_impianto");
				l_sSQL.AppendLine("join [$Comuni] on cerd_impianto.codecomune = [$Comuni].CodeComune");
				l_sSQL.AppendLine("join [$Vie] on cerd_impianto.codecomune = [$Vie].CodeComune and cerd_impianto.codevia = [$Vie].CodeVia");
				l_sSQL.AppendFormat("where cerd_gestione_accessi.codecomune = {0} and cerd_gestione_accessi.codevia = {1}", p_app.Vv(p_comuneUtenza), p_app.Vv(p_viaUtenza));
				// Missing bounds become -1 and 999999, so a null side is open, and BETWEEN
				// includes both ends. With mincivico null and maxcivico 50, civico 50 matches and
				// 51 does not.
				l_sSQL.AppendFormat("and {0} between (isnull(mincivico,-1)) and (isnull(maxcivico,999999))", p_app.Vv(iCivico));
				var l_dt = p_app.DbProvider.GetTableData(l_sSQL.ToString());
				foreach (DataRow l_dr in l_dt.Rows)
				{
					int l_id_impianto = MDBUtilities.ToInt(l_dr["id_cerd_impianto"]);
					// Only the first accepted row per impianto is kept. A row rejected by the
					// parity check adds nothing, so a later rule for the same impianto can still
					// admit it.
					if (! ecocentriabilitati.Exists(p => p.id_cerd_impianto == l_id_impianto))
					{
						// filtrocivici 1 skips even civici and 2 skips odd ones; any other value
						// applies no parity test. For civico 7, 7 % 2 = 1, so it is kept with
						// filter 1 and skipped with filter 2.
						int filtro = MDBUtilities.ToInt(l_dr["filtrocivici"]);
						if (filtro == 1) if ((iCivico % 2) == 0) continue;
						if (filtro == 2) if ((iCivico % 2) != 0) continue;
						MDB_cerd_ecocentri_abilitati l_elemento = new MDB_cerd_ecocentri_abilitati();
						l_elemento.id_cerd_impianto = l_id_impianto;
						l_elemento.id_gestore_esterno = MDBUtilities.ToString(l_dr["id_gestore_esterno"]);
						l_elemento.comune = MDBUtilities.ToString(l_dr["comune_ecocentro"]);
						l_elemento.via = MDBUtilities.ToString(l_dr["via_ecocentro"]);
                        // note is filled only on this branch; the in-memory branch below leaves it
                        // unset.
                        l_elemento.note = MDBUtilities.ToString(l_dr["memo"]);
						ecocentriabilitati.Add(l_elemento);
					}
				}
			}
			else
			{
				// Applies the same inclusive range test with >= and <= as a DataTable.Select
				// expression, so the values from Vv must also parse in that syntax.
				string l_sFilter = string.Format("codecomune = {0} and codevia = {1} and {2} >= (isnull(mincivico,-1)) and {2} <= (isnull(maxcivico,999999))", p_app.Vv(p_comuneUtenza), p_app.Vv(p_viaUtenza), p_app.Vv(iCivico));
				foreach (DataRow l_dr in p_tb_Accessi.Select(l_sFilter))
				{
					int l_id_impianto = MDBUtilities.ToInt(l_dr["id_cerd_impianto"]);
					if (! ecocentriabilitati.Exists(p => p.id_cerd_impianto == l_id_impianto))
					{
						int filtro = MDBUtilities.ToInt(l_dr["filtrocivici"]);
						if (filtro == 1) if ((iCivico % 2) == 0) continue;
						if (filtro == 2) if ((iCivico % 2) != 0) continue;
						MDB_cerd_ecocentri_abilitati l_elemento = new MDB_cerd_ecocentri_abilitati();
						l_elemento.id_cerd_impianto = l_id_impianto;
						l_elemento.id_gestore_esterno = MDBUtilities.ToString(l_dr["id_gestore_esterno"]);
						l_elemento.comune = MDBUtilities.ToString(l_dr["comune_ecocentro"]);
						l_elemento.via = MDBUtilities.ToString(l_dr["via_ecocentro"]);
						ecocentriabilitati.Add(l_elemento);
					}
				}
			}
			return ecocentriabilitati;
		}

		/// <summary>
		/// Loads every cerd_rifiuti row with its category colour and name, a class label and
		/// num_um. Left joins keep rifiuti that have no category, class or enabled unit: num_um is
		/// then 0, and under SQL Server's default concatenation the label is null. Class K with
		/// desc_breve S gives '[K] S'.
		/// </summary>
		public static MDB_DBClassList<MDB_cerd_rifiuti> getRifiuti(MDBApplication p_app)
		{
			MDB_DBClassList<MDB_cerd_rifiuti> l_theList = new MDB_DBClassList<MDB_cerd_rifiuti>(p_app);
			StringBuilder l_sSQL = new StringBuilder();
			l_sSQL.AppendLine("select cerd_rifiuti.*,cerd_categorie_rifiuto.colore,cerd_categorie_rifiuto.nome as nome_categoria,('[' + cerd_classi_rifiuto.classe_rifiuto + '] ' + ");
			l_sSQL.AppendLine(" cerd_classi_rifiuto.desc_breve) as desc_classe_rifiuto,isnull(q_um.num,0) as num_um");
			l_sSQL.AppendLine("from cerd_rifiuti ");
			l_sSQL.AppendLine("left join cerd_categorie_rifiuto on cerd_categorie_rifiuto.id = cerd_rifiuti.id_cerd_categoria_rifiuto ");
			l_sSQL.AppendLine("left join cerd_classi_rifiuto on cerd_classi_rifiuto.classe_rifiuto = cerd_rifiuti.classe_rifiuto ");
			// Counts only units with abilitata = 1: a code with three units, two of them enabled,
			// gets num_um 2.
			l_sSQL.AppendLine("left join (select count(id) as num, codice_cer from cerd_rifiuti_unita_misura where abilitata = 1 group by codice_cer) q_um \ton q_um.codice_cer = cerd_rifiuti.codice_cer");
			l_theList.Load_FromQuery(l_sSQL.ToString());
			return l_theList;
		}

		/// <summary>
		/// Loads impianti labelled 'COMUNE (Via)', with the comune in upper case. Each row also
		/// carries id_tipo_evento of today's highest-id event of type 1 or 2, or null when there is
		/// none.
		/// </summary>
		public static MDB_DBClassList<MDB_cerd_impianto> getListaImpianti(MDBApplication p_app, bool p_AuthComuni, string p_CommaSeparated_ComuniAbilitati)
		{
			MDB_DBClassList<MDB_cerd_impianto> l_theList = new MDB_DBClassList<MDB_cerd_impianto>(p_app);
			StringBuilder l_sSQL = new StringBuilder();
			l_sSQL.AppendLine("select cerd_impianto.id_cerd_impianto, upper([$Comuni].DescComune) + ' (' + [$Vie].DescVia + ')' as descrizione, ");
			l_sSQL.AppendLine("id_gestore_esterno, id_tipo_impianto,cerd_eventi_impianto.id_tipo_evento");
			l_sSQL.AppendLine("from");
			l_sSQL.AppendLine("cerd_impianto ");
			l_sSQL.AppendLine("join [$Comuni] on[$Comuni].CodeComune = cerd_impianto.CODECOMUNE ");
			l_sSQL.AppendLine("join [$Vie] on[$Vie].CodeComune = cerd_impianto.CODECOMUNE and[$Vie].CodeVia = cerd_impianto.CodeVia ");
			l_sSQL.AppendLine("left join ");
			l_sSQL.AppendLine("(");
			// convert(date, ...) compares only the calendar day, so any time on the server's
			// current date matches.
			l_sSQL.AppendLine("	select max(id) as lastid, cerd_eventi_impianto.id_cerd_impianto from ");
			l_sSQL.AppendLine("	cerd_eventi_impianto ");
			l_sSQL.AppendLine("	where convert(date, cerd_eventi_impianto.data) = convert(date, GETDATE())");
			l_sSQL.AppendLine("	and id_tipo_evento in (1,2)");
			l_sSQL.AppendLine("	group by cerd_eventi_impianto.id_cerd_impianto");
			l_sSQL.AppendLine(")q_last_evento on q_last_evento.id_cerd_impianto = cerd_impianto.id_cerd_impianto");
			// Joins the chosen event back by its id to read its type; impianti missing from the
			// subquery keep null event columns.
			l_sSQL.AppendLine("left join cerd_eventi_impianto on cerd_impianto.ID_CERD_IMPIANTO = q_last_evento.id_cerd_impianto ");
			l_sSQL.AppendLine("and cerd_eventi_impianto.id = q_last_evento.lastid");
			if (p_AuthComuni)
			{
				// The outer query has no other WHERE, so this clause opens one, and it must stay
				// before the ORDER BY below. An empty list gives 1=0 and no rows.
				if (string.IsNullOrEmpty(p_CommaSeparated_ComuniAbilitati)) l_sSQL.AppendLine(" where 1=0 ");
				else l_sSQL.AppendFormat(" where [$Comuni].CodeComune in ({0}) ", p_CommaSeparated_ComuniAbilitati);
			}
			l_sSQL.AppendLine("order by upper([$Comuni].DescComune) + ' (' + [$Vie].DescVia + ')'");
			l_theList.Load_FromQuery(l_sSQL.ToString());
			return l_theList;
		}

		/// <summary>
		/// Loads every impianto as an id and 'COMUNE (Via)' label, with no comuni filter. Rows are
		/// sorted by the stored comune and via descriptions, not by the upper-cased label.
		/// </summary>
		public static MDB_DBClassList<MDB_cerd_impianto> getComboImpianti(MDBApplication p_app)
		{
			MDB_DBClassList<MDB_cerd_impianto> l_theList = new MDB_DBClassList<MDB_cerd_impianto>(p_app);
			StringBuilder l_sSQL = new StringBuilder();
			l_sSQL.AppendLine("select id_cerd_impianto, upper([$Comuni].DescComune) + ' (' + [$Vie].DescVia + ')' as descrizione ");
			l_sSQL.AppendLine("from cerd_impianto ");
			l_sSQL.AppendLine("inner join [$Comuni] on [$Comuni].CodeComune = cerd_impianto.CODECOMUNE");
			l_sSQL.AppendLine("inner join [$Vie] on [$Vie].CodeComune = cerd_impianto.CODECOMUNE and [$Vie].CodeVia = cerd_impianto.CodeVia");
			l_sSQL.AppendLine("order by [$Comuni].DescComune, [$Vie].DescVia");
			l_theList.Load_FromQuery(l_sSQL.ToString());
			return l_theList;
		}

		/// <summary>
		/// Returns the contract with id p_key; the inner joins return no row if its cliente or
		/// utenza is missing. denominazione is ragione_sociale unless that is null or empty, in
		/// which case it is cognome and nome joined by a space. telefono is cell unless cell is
		/// empty, in which case it is tel.
		/// </summary>
		public static DataTable getContratto(MDBApplication p_app, string p_key)
		{
			StringBuilder l_sSQL = new StringBuilder();
			l_sSQL.AppendLine("select id_contratto, utenze.id_via, utenze.id_comune, clienti.civico, clienti.provincia, clienti.cap, clienti.email, clienti.fax, ");
			l_sSQL.AppendLine("case when isnull(clienti.ragione_sociale, '') = '' then isnull(clienti.cognome, '') + ' ' + isnull(clienti.nome, '') ");
			l_sSQL.AppendLine("else clienti.ragione_sociale end as denominazione, ");
			l_sSQL.AppendLine("case when isnull(clienti.cell, '') = '' then clienti.tel else clienti.cell end as telefono");
			l_sSQL.AppendLine("from contratti ");
			l_sSQL.AppendLine("inner join clienti on clienti.id_cliente = contratti.id_cliente ");
			l_sSQL.AppendLine("inner join utenze on utenze.id_utenza = contratti.id_utenza ");
			l_sSQL.AppendFormat("where id_contratto = {0}", p_app.Vv(p_key));
			return p_app.DbProvider.GetTableData(l_sSQL.ToString());
		}

		/// <summary>
		/// Builds the name by coalescing cognome, a space plus nome, and ragione_sociale, dropping
		/// each null part. Cognome A and nome B give 'A B'; ragione_sociale R alone gives 'R'.
		/// </summary>
		public static DataTable getCliente(MDBApplication p_app, string p_id_cliente)
		{
			string l_SQL = string.Format("select id_cliente, coalesce(cognome,'') + coalesce(' ' + nome,'') + coalesce(ragione_sociale,'') as denominazione, cell, email from clienti where id_cliente = {0}", p_app.Vv(p_id_cliente));
			return p_app.DbProvider.GetTableData(l_SQL);
		}

		/// <summary>
		/// Returns one reference by id_cerd_riferimento. The left join keeps references without a
		/// cliente, and their denominazione is then an empty string.
		/// </summary>
		public static DataTable getImpiantoCliente(MDBApplication p_app, string p_id_cerd_rif)
		{
			StringBuilder l_sSQL = new StringBuilder();
			l_sSQL.AppendLine("select id_cerd_impianto, cerd_riferimenti_impianto.id_cliente, id_ruolo, id_utente, telefono, cerd_riferimenti_impianto.email, note, inizio, fine, ");
			l_sSQL.AppendLine("coalesce(cognome,'') + coalesce(' ' + nome,'') + coalesce(ragione_sociale,'') as denominazione ");
			l_sSQL.AppendLine("from cerd_riferimenti_impianto ");
			l_sSQL.AppendLine("left join clienti on clienti.id_cliente = cerd_riferimenti_impianto.id_cliente");
			l_sSQL.AppendFormat("where id_cerd_riferimento = {0}", p_app.Vv(p_id_cerd_rif));
			return p_app.DbProvider.GetTableData(l_sSQL.ToString());
		}

		/// <summary>
		/// Returns one impianto's access rules with the via description. The inner joins drop rules
		/// whose via or comune has no match. GetEcocentriAbilitati reads the same
		/// cerd_gestione_accessi rows.
		/// </summary>
		public static DataTable getModalitaAccessi(MDBApplication p_app, string p_impianto)
		{
			string l_sSQL = string.Format(@"select cerd_gestione_accessi.id, {0}.CodeComune, {1}.DescVia, {1}.CodeVia, cerd_gestione_accessi.mincivico, cerd_gestione_accessi.maxcivico, 
										cerd_gestione_accessi.filtrocivici
										from cerd_gestione_accessi
										join {1} on cerd_gestione_accessi.CodeVia = {1}.CodeVia and cerd_gestione_accessi.CodeComune = {1}.CodeComune
										join {0} on {1}.CodeComune = {0}.CodeComune 
										where cerd_gestione_accessi.id_impianto = {2} ", p_app.Vn("$Comuni"), p_app.Vn("$Vie"), p_app.Vv(p_impianto));
			return p_app.DbProvider.GetTableData(l_sSQL);
		}

		/// <summary>
		/// Lists contracts linked to domain '00050' through contratti_domini, labelled '(id) name -
		/// comune via civico'. The name is chosen as in getContratto, and a null civico is shown as
		/// empty.
		/// </summary>
		public static DataTable caricaComboContratti(MDBApplication p_app)
		{
			StringBuilder l_sSQL = new StringBuilder();
			l_sSQL.AppendLine("select contratti.id_contratto, '(' + contratti.id_contratto + ') ' + ");
			l_sSQL.AppendLine("case when isnull(clienti.ragione_sociale, '') = '' then isnull(clienti.Cognome, '') + ' ' + isnull(clienti.Nome, '') else clienti.ragione_sociale end  ");
			l_sSQL.AppendLine("+ ' - ' + [$comuni].DescComune + ' ' + [$vie].DescVia + ' ' + isnull(utenze.CIVICO,'') as descrizione ");
			l_sSQL.AppendLine("from [contratti] ");
			l_sSQL.AppendLine("join contratti_domini on contratti_domini.id_contratto = contratti.id_contratto ");
			l_sSQL.AppendLine("join clienti on clienti.id_cliente = contratti.id_cliente ");
			l_sSQL.AppendLine("join utenze on utenze.id_utenza = contratti.id_utenza ");
			l_sSQL.AppendLine("join [$comuni] on utenze.id_comune = [$comuni].CodeComune ");
			l_sSQL.AppendLine("join [$vie] on utenze.id_comune = [$vie].CodeComune and utenze.ID_VIA = [$vie].codevia");
			l_sSQL.AppendLine("where contratti_domini.id_dominio = '00050'");
			return p_app.DbProvider.GetTableData(l_sSQL.ToString());
		}

		/// <summary>
		/// A null titolo leaves a leading space that ltrim removes, so descrizione D alone gives
		/// '(D)'.
		/// </summary>
		public static MDB_DBClassList<MDB_Q_OPERATORI_CERD> caricaComboUtenteRif(MDBApplication p_app)
		{
			MDB_DBClassList<MDB_Q_OPERATORI_CERD> l_theList = new MDB_DBClassList<MDB_Q_OPERATORI_CERD>(p_app);
			l_theList.Load_FromQuery("select id, ltrim(isnull(titolo,'') + ' (' + descrizione + ')') as descrizione from Q_OPERATORI_CERD order by TITOLO");
			return l_theList;
		}

		public static DataTable caricaComboVie(MDBApplication p_app, string p_codeComune)
		{
			return p_app.DbProvider.GetTableData(string.Format("select [CodeVia], [DescVia] from [$Vie] where [CodeComune] = {0}", p_app.Vv(p_codeComune)));
		}
		
		/// <summary>
		/// Adds a row with id -1 labelled 'Tutte' to the types from the table Vn resolves. UNION
		/// removes duplicate rows and guarantees no order.
		/// </summary>
		public static DataTable carica_id_tipo_utenza(MDBApplication p_app)
		{
			return p_app.DbProvider.GetTableData("select -1 as id, 'Tutte' as descrizione union select id, descrizione from " + p_app.Vn("$tipo_utenza"));
		}

		public static MDB_DBClassList<MDB_cerd_categorie_rifiuto> carica_categoria_rifiuto(MDBApplication p_app)
		{
			MDB_DBClassList<MDB_cerd_categorie_rifiuto> l_theList = new MDB_DBClassList<MDB_cerd_categorie_rifiuto>(p_app);
			l_theList.Load_FromQuery("select nome, id from cerd_categorie_rifiuto order by nome");
			return l_theList;
		}

		/// <summary>
		/// The table name cerd_$ruolo is written literally rather than passed through Vn.
		/// </summary>
		public static DataTable getComboRuoli(MDBApplication p_app)
		{
			return p_app.DbProvider.GetTableData("select id, descrizione from cerd_$ruolo");
		}
		
		public static DataTable getComboContenitori(MDBApplication p_app)
		{
			return p_app.DbProvider.GetTableData("select id_tipo, descrizione from tipi_contenitore"); ;
		}

		public static DataTable getComuni(MDBApplication p_app)
		{
			return p_app.DbProvider.GetTableData(string.Format("select CodeComune, DescComune from {0}", p_app.Vn("$Comuni"))); ;
		}

		/// <summary>
		/// A null p_id_contratto selects the same columns against id_contratto = ''. That branch
		/// inner-joins [$TipoMateriale], which drops services whose container type has no material;
		/// the other branch keeps them with a null colore.
		/// </summary>
		public static DataTable getServiziImpianti(MDBApplication p_app, string p_id_contratto)
		{
			StringBuilder l_sSQL = new StringBuilder();

			if (p_id_contratto != null)
			{
				l_sSQL.AppendLine("select cod_contenitore, cod_transponder, cod_transponder_uhf, id_tiposervizio, data_inizio, data_fine, condominiale, ");
				l_sSQL.AppendLine("servizi_contratti.attivo, fatturato, quantita, ");
				l_sSQL.AppendLine("note_servizio, [$TipoMateriale].colore,tipi_contenitore.descrizione as descrizione_tipo from servizi_contratti ");
				l_sSQL.AppendLine("inner join tipi_contenitore on tipi_contenitore.id_tipo = servizi_contratti.id_tiposervizio ");
				l_sSQL.AppendLine("left join [$TipoMateriale] on [$TipoMateriale].id_tipo_materiale = tipi_contenitore.id_tipo_materiale ");
				l_sSQL.AppendFormat("where id_contratto = {0} and SERVIZI_CONTRATTI.id_dominio = '00050'", p_app.Vv(p_id_contratto));
			}
			else
			{
				l_sSQL.AppendLine("select cod_contenitore, cod_transponder, cod_transponder_uhf, id_tiposervizio, data_inizio, data_fine, condominiale, ");
				l_sSQL.AppendLine("servizi_contratti.attivo, fatturato, quantita, ");
				l_sSQL.AppendLine("note_servizio, [$TipoMateriale].colore,tipi_contenitore.descrizione as descrizione_tipo from servizi_contratti ");
				l_sSQL.AppendLine("inner join tipi_contenitore on tipi_contenitore.id_tipo = servizi_contratti.id_tiposervizio ");
				l_sSQL.AppendLine("inner join [$TipoMateriale] on [$TipoMateriale].id_tipo_materiale = tipi_contenitore.id_tipo_materiale ");
				l_sSQL.AppendLine("where id_contratto = '' and SERVIZI_CONTRATTI.id_dominio = '00050'");
			}
			return p_app.DbProvider.GetTableData(l_sSQL.ToString());
		}
	}
}
