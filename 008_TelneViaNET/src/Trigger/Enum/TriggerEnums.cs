/*
 * Trigger rule enums: condition, email recipient kind, event kind, rule kind, deadline frequency
 * and value-change mode.
 */
namespace TelneVia.Trigger.Enum
{
	/// <summary>
	/// Sempre = 0 is the default, so an unset condition falls to it rather than to FiltroSpecifico.
	/// </summary>
	internal enum EnumCondizioneRegola
	{
		Sempre = 0,
		FiltroSpecifico = 1,
	}

	internal enum EnumTipoDestinatarioModelloEmail
	{
		Fisso = 1,
		Dinamico = 2,
		Manuale = 3,
	}

	public enum EnumTipoEvento
	{
		InvioEmail = 1,
		AreaNotifiche = 2,
		AnomalieCalcolate = 3,
		AllarmiIstantanei = 4,
		Telegram = 5,
		Custom = 6,
		InvioMailProgrammata = 7,
		CreazioneTicket = 8,
	}

	public enum EnumTipoRegola
	{
		Scadenza = 1,
		ModificaValore = 2,
		CreazioneRecord = 3,
		EliminazioneRecord = 4,
		ModificaRecord = 5,
		EventiUtenti = 6,
		ScadenziarioHelpDesk = 7,
	}

	public enum EnumTipoRegolaScadenza
	{
		Giornaliera = 1,
		Mensile = 2,
		Annuale = 3,
	}

	internal enum EnumTriggerRegoleCambioValoreTipoValore
	{
		NessunValore = 1,
		QualsiasiValore = 2,
		ValoreSpecificato = 3,
	}
}
