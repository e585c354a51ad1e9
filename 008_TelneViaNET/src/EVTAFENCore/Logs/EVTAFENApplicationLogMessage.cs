/*
 * A timestamped log entry with a type, defaulting to "CustomLog", formatted as day/month/year time
 * with milliseconds, then type and message.
 */
using System;

namespace TelneVia
{
    public class EVTAFENApplicationLogMessage
    {
        public DateTime date { get; set; }
        public string type { get; set; }
        public string message { get; set; }

        /// <summary>
        /// Leaves date at DateTime.MinValue and type and message null.
        /// </summary>
        public EVTAFENApplicationLogMessage()
        {

        }

        public EVTAFENApplicationLogMessage(string p_message, string p_type = null)
        {
            date = DateTime.Now;
            message = p_message;
            if (p_type != null)
                type = p_type;
            else
                type = "CustomLog";
        }

        public override string ToString()
        {
            return $"{date.ToString("dd/MM/yyyy HH:mm:ss.fff")} {type}: {message}";
        }

    }

}
