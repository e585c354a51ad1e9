/*
 * Plain holder of three strings, nome, valore and applicationname, with no logic of its own.
 */
namespace TelneVia.DbProviderModels
{
    class ConfigValue
    {
        public string nome { get; set; }
        public string valore { get; set; }
        public string applicationname { get; set; }
    }
}
