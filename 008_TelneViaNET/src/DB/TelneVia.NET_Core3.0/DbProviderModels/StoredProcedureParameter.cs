using System.Data;

namespace TelneVia.DbProviderModels
{
    /// <summary>
    /// Parametro di chiamata a procedura SQL
    /// </summary>
    public class StoredProcedureParameter
    {
        /// <summary>
        /// Nome del parametro SQL
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Valore del parametro SQL
        /// </summary>
        public object Value { get; set; }
        /// <summary>
        /// Tipo del parametro SQL
        /// </summary>
        public SqlDbType? Type { get; set; }
        /// <summary>
        /// Direzione del parametro
        /// </summary>
        public ParameterDirection? Direction { get; set; }
    }
}
