using System.Collections.Generic;

namespace TelneVia.DbProviderModels
{
    /// <summary>
    /// Keeps filter and filterParams together, so the template is never stored apart from its
    /// values.
    /// </summary>
    public class FilterBuilderModel
    {
        /// <summary>
        /// Questo è il JSON prodotto dalle DxFilterControl della Developer Extreme, utilizzabile per valorizzare la filter string
        /// </summary>
        public string internalState { get; set; }
        /// <summary>
        /// Filter string (Template)
        /// </summary>
        public string filter { get; set; }
        /// <summary>
        /// Parametri del filter string
        /// </summary>
        public List<object> filterParams { get; set; }
    }
}
