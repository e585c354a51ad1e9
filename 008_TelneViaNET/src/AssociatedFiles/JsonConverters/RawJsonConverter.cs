/*
 * Writes string values verbatim into JSON output, so a string holding JSON text is embedded as
 * JSON rather than quoted; reading is disabled.
 */
using Newtonsoft.Json;
using System;

namespace TelneVia.JsonConverters
{
    public class RawJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The text is written unescaped, so it must already be valid JSON.
            writer.WriteRawValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(string).IsAssignableFrom(objectType);
        }

        public override bool CanRead
        {
            get { return false; }
        }
    }
}
