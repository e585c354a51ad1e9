/*
 * Keeps a process-wide map from event name to one combined handler delegate. on adds a handler
 * under a name, off removes one, and trigger runs every handler currently combined under that name
 * with the given EventData.
 */
using System;
using System.Collections.Generic;

namespace TelneVia.EventManager
{
    public static class EventManager
    {
        /// <summary>
        /// Shared static state with no locking. A key can map to null after its last handler is
        /// removed, or after off is called with a name that had no entry.
        /// </summary>
        public static Dictionary<string, Action<EventData>> m_event_list = new Dictionary<string, Action<EventData>>();

        public static void on(string p_evt, Action<EventData> p_act)
        {
            if (!m_event_list.ContainsKey(p_evt))
            {
                // Adding a null entry first lets the += below combine onto an existing key.
                m_event_list.Add(p_evt, null);
            }

            Action<EventData> target;
            if (m_event_list.TryGetValue(p_evt, out target))
            {
                m_event_list[p_evt] += p_act;
            }
        }

        public static void off(string p_evt, Action<EventData> p_act)
        {
            if (!m_event_list.ContainsKey(p_evt))
            {
                m_event_list.Add(p_evt, null);
            }

            Action<EventData> target;
            if (m_event_list.TryGetValue(p_evt, out target))
            {
                m_event_list[p_evt] -= p_act;
            }
        }

        public static void trigger(string p_evt, EventData p_par)
        {
            Action<EventData> target;
            if (m_event_list.TryGetValue(p_evt, out target))
            {
                // Unknown names and null delegates are ignored. Handlers run synchronously, in the
                // order they were added.
                target?.Invoke(p_par);
            }
        }
    }
}
