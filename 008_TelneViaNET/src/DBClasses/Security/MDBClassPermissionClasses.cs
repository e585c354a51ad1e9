using System.Collections.Generic;

namespace TelneVia.DBClasses.security
{
	/// <summary>
	/// Denied and Allowed come from single stored permissions. Undefined is what the aggregation
	/// gives when the rows for one item disagree, and it is the default before aggregation runs.
	/// </summary>
	public enum ESecurityState
	{
		/// <summary>
		/// Aggregation also gives Denied when none of the rows for an item are Allowed. Undefined
		/// rows count as not allowed there.
		/// </summary>
		Denied = 0,
		Allowed = 1,
		/// <summary>
		/// In a set request an Undefined entry is ignored, so the stored value for that id stays as
		/// it was.
		/// </summary>
		Undefined = 2
	};

	/// <summary>
	/// Oggetto di riposta all'interrogazione per sapere i permessi assegnati ad un utente
	/// </summary>
	public class ClassManagerPermission_Res
	{
		/// <summary>
		/// id della tabella
		/// </summary>
		public string table_id { get; set; }

		/// <summary>
		/// Descrizione elemento. Presa dalla lista dei modelli 
		/// </summary>
		public string table_description { get; set; }

		/// <summary>
		/// Nome tabella. Presa dalla lista dei modelli
		/// </summary>
		public string table_name { get; set; }

		/// <summary>
		/// Filtro sql della tabella
		/// </summary>
		public string sqlfilter { get; set; }

		/// <summary>
		/// Indica se, in base ai gruppi di appartenenza, l'utente può cancellare elementi
		/// </summary>
		public ESecurityState AllowToDelete { get; set; }
		
		/// <summary>
		/// Indica se, in base ai gruppi di appartenenza, l'utente può creare elementi
		/// </summary>
		public ESecurityState AllowToCreate { get; set; }
		
		/// <summary>
		/// Indica se, in base ai gruppi di appartenenza, l'utente può vedere gli elementi
		/// </summary>
		public ESecurityState MainAllowToView { get; set; }

		/// <summary>
		/// Indica se, in base ai gruppi di appartenenza, l'utente può modificare i campi di una classe
		/// </summary>
		public ESecurityState MainAllowToEdit { get; set; }

		/// <summary>
		/// Lista degli elementi riferito al gruppo dell'utente che devono contenere le informazioni per cosa può fare
		/// </summary>
		public List<ClassManagerPermission_subElm> l_lst_elem;

		/// <summary>
		/// All four states start Undefined so a table with no rows for a state reads as unknown
		/// rather than denied. GetResponseObject overwrites all four for every table it builds.
		/// </summary>
		public ClassManagerPermission_Res()
		{
			// The list starts empty, never null, so GetResponseObject can add to it directly. It
			// holds at most one entry per field_name; later rows with an already-added name are
			// skipped.
			l_lst_elem = new List<ClassManagerPermission_subElm>();
			AllowToDelete = ESecurityState.Undefined;
			AllowToCreate = ESecurityState.Undefined;
			MainAllowToView = ESecurityState.Undefined;
			MainAllowToEdit = ESecurityState.Undefined;
		}
	}

	/// <summary>
	/// Oggetto di riposta all'interrogazione per sapere i permessi assegnati ad un utente su un sotto elemento
	/// </summary>
	public class ClassManagerPermission_subElm
	{
		/// <summary>
		/// Id del campo
		/// </summary>
		public string field_id { get; set; }

		/// <summary>
		/// Nome del campo
		/// </summary>

		public string field_name { get; set; }

		/// <summary>
		/// Nome gruppo colonne
		/// </summary>

		public string nome_gruppo { get; set; }

		/// <summary>
		/// Indica se il campo possa o meno essere visibile
		/// </summary>
		public ESecurityState AllowToView { get; set; }

		/// <summary>
		/// Indica se il campo possa o meno essere modificato
		/// </summary>
		public ESecurityState AllowToEdit { get; set; }
	}

	/// <summary>
	/// Trasmette i permessi da associare ad uno o più gruppi
	/// </summary>
	public class ClassManagerPermissionSet_Req
	{
		/// <summary>
		/// GruppiID su cui definire i permessi
		/// </summary>
		
		public int[] lst_groups { get; set; }
		
		/// <summary>
		/// Lista alle classi erogabili
		/// </summary>

		public objAllowToCreate[] lst_AllowToCreate { get; set; }
		
		/// <summary>
		/// Lista classi erogabili
		/// </summary>
		public objAllowToDelete[] lst_AllowToDelete { get; set; }
		
		/// <summary>
		/// Lista dei campi erogabili
		/// </summary>
		public objAllowToEdit[] lst_AllowToEdit { get; set; }
		
		/// <summary>
		/// Lista dei campi visibili
		/// </summary>
		public objAllowToView[] lst_AllowToView { get; set; }
		
		/// <summary>
		/// Lista elementi filtrati per sql
		/// </summary>
		public objSqlFilter[] lst_FilterSql { get; set; }
	}

	/// <summary>
	/// Permette di ottenere l'elenco delle classi in base al nome della tabella sottoscritto nei gruppi
	/// </summary>
	public class CMP_Class_Res
	{
		/// <summary>
		/// Id della tabella
		/// </summary>
		public string table_id { get; set; }

		/// <summary>
		/// Descrizione classe
		/// </summary>
		public string table_description { get; set; }
		/// <summary>
		/// Tabella sql che contiene le informazioni
		/// </summary>
		public string table_name { get; set; }
		/// <summary>
		/// indica se il gruppo abbia i permessi di visualizzazone
		/// </summary>
		public ESecurityState AllowToView { get; set; }
		/// <summary>
		/// indica se il gruppo abbia i permessi di modifica
		/// </summary>
		public ESecurityState AllowToEdit { get; set; }
		/// <summary>
		/// codice elemento riferito a $$lista
		/// </summary>
		public string cod_elemento { get; set; }
		/// <summary>
		/// Nome del gruppo su cui vengono mostrate le informazioni
		/// </summary>
		public string groupname { get; set; }
		/// <summary>
		/// Id del gruppo
		/// </summary>
		public string groupid { get; set; }
		/// <summary>
		/// Id della colonna
		/// </summary>
		public string colid { get; set; }
		/// <summary>
		/// nome della colonna sulla tabella
		/// </summary>
		public string colname { get; set; }
		/// <summary>
		/// Numero d'ordine per il gruppo di campi
		/// </summary>
		public int ordine_gruppo { get; set; }
		/// <summary>
		/// Numero d'ordine sul campo
		/// </summary>
		public int ordine_campo { get; set; }
		/// <summary>
		/// Nome del gruppo in cui prendere i campi
		/// </summary>
		public string nome_gruppo { get; set; }
	};

	/// <summary>
	/// Permette di ottenere l'elenco dei campi create e delete in base al gruppo
	/// </summary>
	public class CMP_Table_Res
	{
		/// <summary>
		/// GetResponseObject compares this as a string with CMP_Class_Res.table_id to pair the two
		/// result sets. Both are read from the same $$S_Tables ID column.
		/// </summary>
		public string table_id { get; set; }
		/// <summary>
		/// Descrizione tabella
		/// </summary>
		public string table_description { get; set; }
		/// <summary>
		/// Tabella sql che contiene le informazioni
		/// </summary>
		public string table_name { get; set; }
		/// <summary>
		/// Indica se il gruppo abbia i permessi di creazione
		/// </summary>
		public ESecurityState AllowToCreate { get; set; }
		/// <summary>
		/// indica se il gruppo abbia i permessi di cancellazione
		/// </summary>
		public ESecurityState AllowToDelete { get; set; }
		/// <summary>
		/// codice elemento riferito a $$lista
		/// </summary>
		public string cod_elemento { get; set; }
		/// <summary>
		/// Nome del gruppo su cui vengono mostrate le informazioni
		/// </summary>
		public string groupname { get; set; }
		/// <summary>
		/// Id del gruppo
		/// </summary>
		public string groupid { get; set; }
		/// <summary>
		/// filtro da inserire nel sql
		/// </summary>
		public string sqlfilter { get; set; }
	};

	/// <summary>
	/// One SQL filter per table. An id that does not parse as a long is skipped. Otherwise
	/// textFiltro replaces the filter on that table's row for every group in the request.
	/// </summary>
	public class objSqlFilter
	{
		/// <summary>
		/// Id tabella
		/// </summary>
		public string id { get; set; }
		/// <summary>
		/// Testo del filtro
		/// </summary>
		public string textFiltro { get; set; }
	}

	/// <summary>
	/// oggetto che definisce i campi per cui un gruppo possa avere le scritture (update) per campi singoli ad una tabella
	/// </summary>
	public class objAllowToEdit
	{
		/// <summary>
		/// id del campo
		/// </summary>
		public  string id { get; set; }
		/// <summary>
		/// Stato di edit associato alla colonna
		/// </summary>
		public ESecurityState AllowToEdit { get; set; }

	}

	/// <summary>
	/// oggetto che definisce i campi per cui un gruppo possa avere la visibilità (select) per campi singoli ad una tabella
	/// </summary>
	public class objAllowToView
	{
		/// <summary>
		/// id del campo
		/// </summary>
		public string id { get; set; }
		/// <summary>
		/// Stato di visualizzazione associato alla colonna
		/// </summary>
		public ESecurityState AllowToView { get; set; }
	}

	/// <summary>
	/// oggetto che definisce i campi per cui un gruppo possa avere la cancellazione (delete) per campi singoli ad una tabella
	/// </summary>
	public class objAllowToDelete
	{
		/// <summary>
		/// id della tabella
		/// </summary>
		public string id { get; set; }
		/// <summary>
		/// Stato di cancellazione associato alla tabella
		/// </summary>
		public ESecurityState AllowToDelete { get; set; }
	}


	/// <summary>
	/// oggetto che definisce i campi per cui un gruppo possa avere la creazione (insert) per campi singoli ad una tabella
	/// </summary>
	public class objAllowToCreate
	{
		/// <summary>
		/// id della tabella
		/// </summary>
		public string id { get; set; }
		/// <summary>
		/// Stato creazione associato alla tabella
		/// </summary>
		public ESecurityState AllowToCreate { get; set; }
	}
}
