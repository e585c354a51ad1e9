/*
 * A rule entry with nome, nome_tabella and ordine, plus the integers scaduti and in_scadenza, each
 * paired with its own filtro string.
 */
namespace TelneVia.DbProviderModels.Trigger
{
    public class TriggerRegoleScadenzaExtendedApiModel
    {
		public int id { get; set; }
		public int id_regola { get; set; }
		public string nome { get; set; }
		public string nome_tabella { get; set; }
		public int ordine { get; set; }
		public int scaduti { get; set; }
		public int in_scadenza { get; set; }
		public string filtro_scaduti { get; set; }
		public string filtro_in_scadenza { get; set; }
	}
}
