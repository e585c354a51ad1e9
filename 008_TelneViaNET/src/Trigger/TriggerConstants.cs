using Newtonsoft.Json;
using TelneVia.DbProviderModels.Trigger;
using TelneVia.Trigger.Enum;

namespace TelneVia.Trigger
{
	/// <summary>
	/// Nomi delle tabelle di sistema usate dalle regole.
	/// </summary>
	internal static class Const
	{
		internal const string _Lista = "$$Lista";
		internal const string _ListaCampi = "$$ListaCampi";
		internal const string _S_Users = "$$S_Users";
		internal const string _S_Authority = "$$S_Authority";
	}

	/// <summary>
	/// Nomi dei campi delle tabelle di sistema usati dalle regole.
	/// </summary>
	internal static class ListaCampi
	{
		internal const string ID = "ID";
		internal const string Descrizione = "Descrizione";
		internal const string CodificaElemento = "CodificaElemento";
		internal const string NomeTabella = "NomeTabella";
		internal const string EMail = "EMail";
		internal const string Enabled = "Enabled";
		internal const string UserID = "UserID";
		internal const string GroupID = "GroupID";
	}

	/// <summary>
	/// Tipi di regola (trigger_tipi_regole.id), come EnumTipoRegola.
	/// </summary>
	internal static class _TipoRegola
	{
		internal const int Scadenza = (int)EnumTipoRegola.Scadenza;
		internal const int ModificaValore = (int)EnumTipoRegola.ModificaValore;
		internal const int NuovoRecord = (int)EnumTipoRegola.CreazioneRecord;
		internal const int EliminaRecord = (int)EnumTipoRegola.EliminazioneRecord;
		internal const int ModificaRecord = (int)EnumTipoRegola.ModificaRecord;
		internal const int EventiUtenti = (int)EnumTipoRegola.EventiUtenti;
		internal const int ScadenziarioHelpDesk = (int)EnumTipoRegola.ScadenziarioHelpDesk;
	}

	/// <summary>
	/// Tipi di valore controllati dalle regole di cambio valore.
	/// </summary>
	public enum TipiValoreKey
	{
		NessunValore = 1,
		QualsiasiValore = 2,
		ValoreSpecifico = 3,
	}
}

namespace TelneVia.Trigger.TipiEventi
{
	/// <summary>
	/// Tipi di evento (trigger_tipi_eventi.id) gestiti dalle regole.
	/// </summary>
	public enum TipiEventiKey
	{
		TaskManager = (int)EnumTipoEvento.InvioEmail,
		EmailProgrammata = (int)EnumTipoEvento.InvioMailProgrammata,
	}

	/// <summary>
	/// Tipi di destinatario dei modelli e-mail (trigger_regole_modelli_email_tipi_destinatari.id).
	/// </summary>
	internal static class _TipoDestinatarioModelloMail
	{
		internal const int Utenti = (int)EnumTipoDestinatarioModelloEmail.Fisso;
		internal const int Query = (int)EnumTipoDestinatarioModelloEmail.Dinamico;
		internal const int Manuale = (int)EnumTipoDestinatarioModelloEmail.Manuale;
	}
}

namespace TelneVia.Trigger.Detail
{
	public abstract partial class BaseTriggerRegoleDetailUtils<T, J>
	{
		/// <summary>
		/// Restituisce il dettaglio della regola come modello J (il dettaglio arriva anche come oggetto json generico).
		/// </summary>
		protected object GetModelClass(TriggerRegoleExtendedApiModel model)
		{
			if (model.detail == null || model.detail is J)
				return model.detail;
			return JsonConvert.DeserializeObject<J>(JsonConvert.SerializeObject(model.detail));
		}
	}
}

namespace TelneVia.Classi
{
	/// <summary>
	/// Eventi dei record che attivano le regole: il valore è il tipo di regola da elaborare.
	/// </summary>
	public static class t_Trigger
	{
		public static class IDEvento
		{
			public const int OnCreate = (int)EnumTipoRegola.CreazioneRecord;
			public const int OnDelete = (int)EnumTipoRegola.EliminazioneRecord;
			public const int OnUpdate = (int)EnumTipoRegola.ModificaValore;
			public const int OnRowUpdate = (int)EnumTipoRegola.ModificaRecord;
		}
	}

	public static class t_HistoryOfValues
	{
		/// <summary>
		/// Operazioni registrate in $$HistoryOfValues.
		/// </summary>
		public enum NombreOperazione { CREATED, MODIFIED, DELETED }
	}
}
