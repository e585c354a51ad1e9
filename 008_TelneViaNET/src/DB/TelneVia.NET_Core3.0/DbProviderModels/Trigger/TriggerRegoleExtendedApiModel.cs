using System.Collections.Generic;

namespace TelneVia.DbProviderModels.Trigger
{
    public class TriggerRegoleExtendedApiModel : TriggerRegoleApiModel
    {
        /// <summary>
        /// Detail can be a TriggerRegoleDurataApiModel or a TriggerRegoleCambioValoreApiModel
        /// </summary>
        public object detail { get; set; }
        /// <summary>
        /// Starts empty, never null by default. detail is an object, so consumers must check its
        /// runtime type.
        /// </summary>
        public List<int> id_tipi_eventi { get; set; } = new List<int>();
        public TriggerRegoleModelliEmailApiModel modello_email { get; set; }
    }
}
