/*
 * Looks up a config value by name, ignoring case, and returns null when the name is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVia.Extensions
{
    public static class MDBConfigValueExtension
    {
        public static string FindValue(this List<MDBConfigValue> configs, string key)
        {
            // SingleOrDefault throws if two entries share a name that differs only in case.
            var found = configs.SingleOrDefault(x => String.Equals(x.Name, key, StringComparison.OrdinalIgnoreCase));
            if (found != null)
                return found.Value;
            return null;
        }
    }
}
