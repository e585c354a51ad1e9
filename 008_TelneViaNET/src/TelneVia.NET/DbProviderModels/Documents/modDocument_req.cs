/*
 * Carries an id with descrizione, tipo, note and an int array of categorie.
 */
namespace TelneVia.DbProviderModels.Documents
{
    public class modDocument_req
    {
        public string descrizione { get; set; }
        public int tipo { get; set; }
        public int[] categorie { get; set; }
        public string note { get; set; }
        public int id { get; set; }
    }
}
