using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace TelneVia
{
    /// <summary>
    /// Metodi di estensione usati in tutto TelneVia (stringhe, date, eccezioni, DataTable, righe Dapper).
    /// Usata anche con il nome EVTAFENExtensions (alias nel csproj).
    /// </summary>
    public static class MDBExtensions
    {
        #region stringhe
        /// <summary>Vero se la stringa non e' null, vuota o di soli spazi</summary>
        public static bool HasValue(this string a_Value)
        {
            return !string.IsNullOrWhiteSpace(a_Value);
        }

        /// <summary>Divide la stringa con un separatore di piu' caratteri</summary>
        public static string[] Split(this string a_Value, string a_sSeparator)
        {
            if (a_Value == null) return new string[0];
            return a_Value.Split(new[] { a_sSeparator }, StringSplitOptions.None);
        }

        public static bool ContainsAny(this string a_Value, params string[] a_Parts)
        {
            if (a_Value == null || a_Parts == null) return false;
            return a_Parts.Any(p => p != null && a_Value.Contains(p));
        }

        public static bool ContainsCaseInsensitive(this string a_Value, string a_Part)
        {
            if (a_Value == null || a_Part == null) return false;
            return a_Value.IndexOf(a_Part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static readonly Regex s_Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled);

        public static bool IsValidEmailAddress(this string a_Value)
        {
            return a_Value.HasValue() && s_Email.IsMatch(a_Value.Trim());
        }

        public static string RemoveChars(this string a_Value, char[] a_Chars)
        {
            if (a_Value == null) return null;
            return new string(a_Value.Where(c => !a_Chars.Contains(c)).ToArray());
        }

        public static string RemoveSpecialCharsFileName(this string a_Value, string a_sReplacement)
        {
            return MDBUtilities.RemoveSpecialCharsFileName(a_Value, a_sReplacement);
        }

        /// <summary>"nome_campo_lookup" => "Nome campo lookup"</summary>
        public static string Beautify(this string a_Value)
        {
            if (string.IsNullOrEmpty(a_Value)) return a_Value;
            string l_s = Regex.Replace(a_Value.Replace('_', ' ').Trim(), @"\s+", " ");
            l_s = Regex.Replace(l_s, "(?<=[a-z])(?=[A-Z])", " ");
            return char.ToUpper(l_s[0]) + l_s.Substring(1).ToLower();
        }

        /// <summary>Valore della chiave, null se assente</summary>
        public static string GetValueIfExist(this Dictionary<string, string> a_Dict, string a_sKey)
        {
            if (a_Dict == null || a_sKey == null) return null;
            return a_Dict.TryGetValue(a_sKey, out string l_v) ? l_v : null;
        }

        public static StringBuilder AppendFormatNewLine(this StringBuilder a_Sb, string a_sFormat, params object[] a_Args)
        {
            if (a_Args == null || a_Args.Length == 0) a_Sb.Append(a_sFormat);
            else a_Sb.AppendFormat(a_sFormat, a_Args);
            return a_Sb.AppendLine();
        }
        #endregion

        #region oggetti
        public static int ToInt(this object a_Value) { return MDBUtilities.ToInt(a_Value); }
        public static int? ToIntNull(this object a_Value) { return MDBUtilities.ToIntNull(a_Value); }
        public static bool ToBool(this object a_Value) { return MDBUtilities.ToBool(a_Value); }
        public static DateTime? ToDateTimeNull(this object a_Value) { return MDBUtilities.ToDateTimeNull(a_Value); }
        public static string ToStringNotNull(this object a_Value) { return MDBUtilities.ToStringNotNull(a_Value); }
        #endregion

        #region date
        public static string ToStringITA(this DateTime a_Value)
        {
            return a_Value.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string ToStringOnlyDateITA(this DateTime a_Value)
        {
            return a_Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>Secondi dal 1/1/1970 (UTC)</summary>
        public static long ToUnixTimeStemp(this DateTime a_Value)
        {
            DateTime l_utc = a_Value.Kind == DateTimeKind.Local ? a_Value.ToUniversalTime() : a_Value;
            return (long)(l_utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
        #endregion

        #region eccezioni e dati
        /// <summary>ToString dell'eccezione con il contenuto di Data (anche delle eccezioni interne)</summary>
        public static string ToStringWithData(this Exception a_Ex)
        {
            if (a_Ex == null) return string.Empty;
            var l_sb = new StringBuilder(a_Ex.ToString());
            for (Exception l_e = a_Ex; l_e != null; l_e = l_e.InnerException)
            {
                if (l_e.Data == null || l_e.Data.Count == 0) continue;
                l_sb.AppendLine().Append("Data (").Append(l_e.GetType().Name).Append("):");
                foreach (DictionaryEntry l_de in l_e.Data)
                    l_sb.AppendLine().Append("  ").Append(l_de.Key).Append(" = ").Append(l_de.Value);
            }
            return l_sb.ToString();
        }

        /// <summary>Vero se il valore e' quello di default del tipo (es. KeyValuePair non trovato)</summary>
        public static bool IsDefault<T>(this T a_Value) where T : struct
        {
            return a_Value.Equals(default(T));
        }

        public static bool HasRows(this DataTable a_Table)
        {
            return a_Table != null && a_Table.Rows.Count > 0;
        }

        /// <summary>Valore di una riga letta con Dapper (chiave senza distinzione di maiuscole), null se assente</summary>
        public static object GetValueByName(this IDictionary<string, object> a_Row, string a_sName)
        {
            if (a_Row == null || a_sName == null) return null;
            if (a_Row.TryGetValue(a_sName, out object l_v)) return l_v;
            string l_key = a_Row.Keys.FirstOrDefault(k => string.Equals(k, a_sName, StringComparison.OrdinalIgnoreCase));
            return l_key == null ? null : a_Row[l_key];
        }
        #endregion
    }
}

namespace MDB_DB_Utils
{
    /// <summary>Lettura tipizzata degli attributi XML (import delle classi)</summary>
    public static class XElementExtensions
    {
        public static bool GetBoolAttributeValue(this XElement a_El, string a_sName, bool a_Default)
        {
            return GetOptionalBoolAttributeValue(a_El, a_sName) ?? a_Default;
        }

        public static bool? GetOptionalBoolAttributeValue(this XElement a_El, string a_sName)
        {
            XAttribute l_a = a_El?.Attribute(a_sName);
            return l_a == null ? null : TelneVia.MDBUtilities.ToBoolNull(l_a.Value);
        }

        public static int GetIntAttributeValue(this XElement a_El, string a_sName, int a_Default)
        {
            return GetOptionalIntAttributeValue(a_El, a_sName) ?? a_Default;
        }

        public static int? GetOptionalIntAttributeValue(this XElement a_El, string a_sName)
        {
            XAttribute l_a = a_El?.Attribute(a_sName);
            return l_a == null ? null : TelneVia.MDBUtilities.ToIntNull(l_a.Value);
        }

        public static char? GetOptionalCharAttributeValue(this XElement a_El, string a_sName)
        {
            XAttribute l_a = a_El?.Attribute(a_sName);
            return l_a == null || l_a.Value.Length == 0 ? (char?)null : l_a.Value[0];
        }
    }
}
