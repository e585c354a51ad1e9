/*
 * Holds an id together with the strings cod_serv, descClasse and codificaServizio.
 */
namespace TelneVia.DbProviderModels.Documents
{
    public class ServiziClassi_Res
    {
        public int id { get; set; }
        public string cod_serv { get; set; }
        public string descClasse { get; set; }
        public string codificaServizio { get; set; }
    }
}
