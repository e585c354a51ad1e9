/*
 * Carries one event's payload: the application, an event type string, arbitrary custom data and an
 * all-users flag.
 */
using System;

namespace TelneVia.EventManager
{
    public class EventData
    {
        public EVTAFENApplication EVTAFENApp { get; set; }
        public String EventType { get; set; }
        public Object CustomData { get; set; }
        public Boolean AllUsers { get; set; }
    }
}
