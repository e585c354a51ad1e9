using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace TelneVia
{
    /// <summary>
    /// Funzioni di utilita' (conversioni tolleranti di valori letti dal DB, nomi file, confronti).
    /// Usata anche con il nome EVTAFENUtilities (alias nel csproj).
    /// </summary>
    public static class MDBUtilities
    {
        #region conversioni
        private static bool IsNull(object a_Value)
        {
            return a_Value == null || a_Value == DBNull.Value || (a_Value is string l_s && l_s.Trim().Length == 0);
        }

        /// <summary>Converte in double accettando sia la virgola che il punto come separatore decimale</summary>
        private static bool TryDouble(object a_Value, out double a_Result)
        {
            a_Result = 0;
            if (IsNull(a_Value)) return false;
            if (a_Value is IConvertible && !(a_Value is string))
            {
                try { a_Result = Convert.ToDouble(a_Value, CultureInfo.InvariantCulture); return true; }
                catch (Exception) { return false; }
            }
            string l_s = a_Value.ToString().Trim();
            if (l_s.Contains(",") && !l_s.Contains(".")) l_s = l_s.Replace(',', '.');
            else if (l_s.Contains(",") && l_s.Contains("."))
                l_s = l_s.LastIndexOf(',') > l_s.LastIndexOf('.') ? l_s.Replace(".", "").Replace(',', '.') : l_s.Replace(",", "");
            return double.TryParse(l_s, NumberStyles.Float, CultureInfo.InvariantCulture, out a_Result);
        }

        public static int ToInt(object a_Value)
        {
            return ToIntNull(a_Value) ?? 0;
        }

        public static int? ToIntNull(object a_Value)
        {
            if (IsNull(a_Value)) return null;
            if (a_Value is bool l_b) return l_b ? 1 : 0;
            if (a_Value is Enum) return Convert.ToInt32(a_Value);
            if (int.TryParse(a_Value.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int l_i)) return l_i;
            if (TryDouble(a_Value, out double l_d)) return (int)l_d;
            return null;
        }

        public static long ToInt64(object a_Value)
        {
            return ToInt64Null(a_Value) ?? 0;
        }

        public static long? ToInt64Null(object a_Value)
        {
            if (IsNull(a_Value)) return null;
            if (a_Value is bool l_b) return l_b ? 1 : 0;
            if (long.TryParse(a_Value.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long l_l)) return l_l;
            if (TryDouble(a_Value, out double l_d)) return (long)l_d;
            return null;
        }

        public static double ToDouble(object a_Value)
        {
            return ToDoubleNull(a_Value) ?? 0;
        }

        public static double? ToDoubleNull(object a_Value)
        {
            return TryDouble(a_Value, out double l_d) ? l_d : (double?)null;
        }

        public static float? ToFloatNull(object a_Value)
        {
            return TryDouble(a_Value, out double l_d) ? (float)l_d : (float?)null;
        }

        /// <summary>Interpreta valori booleani scritti in vari modi (1/0, true/false, si/no, s/n, y/n)</summary>
        public static bool ParseBoolValue(object a_Value)
        {
            return ToBoolNull(a_Value) ?? false;
        }

        public static bool ToBool(object a_Value)
        {
            return ToBoolNull(a_Value) ?? false;
        }

        public static bool? ToBoolNull(object a_Value)
        {
            if (IsNull(a_Value)) return null;
            if (a_Value is bool l_b) return l_b;
            if (!(a_Value is string) && TryDouble(a_Value, out double l_n)) return l_n != 0;
            switch (a_Value.ToString().Trim().ToLowerInvariant())
            {
                case "1": case "true": case "t": case "si": case "sì": case "s": case "yes": case "y": case "on": case "-1":
                    return true;
                case "0": case "false": case "f": case "no": case "n": case "off":
                    return false;
                default:
                    return null;
            }
        }

        public static DateTime ToDateTime(object a_Value)
        {
            return ToDateTimeNull(a_Value) ?? DateTime.MinValue;
        }

        public static DateTime? ToDateTimeNull(object a_Value)
        {
            if (IsNull(a_Value)) return null;
            if (a_Value is DateTime l_dt) return l_dt;
            if (a_Value is DateTimeOffset l_dto) return l_dto.LocalDateTime;
            string l_s = a_Value.ToString().Trim();
            if (DateTime.TryParse(l_s, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime l_r)) return l_r;
            if (DateTime.TryParse(l_s, CultureInfo.InvariantCulture, DateTimeStyles.None, out l_r)) return l_r;
            if (DateTime.TryParse(l_s, CultureInfo.GetCultureInfo("it-IT"), DateTimeStyles.None, out l_r)) return l_r;
            return null;
        }

        public static TimeSpan ToTimeSpan(object a_Value)
        {
            return ToTimeSpanNull(a_Value) ?? TimeSpan.Zero;
        }

        public static TimeSpan? ToTimeSpanNull(object a_Value)
        {
            if (IsNull(a_Value)) return null;
            if (a_Value is TimeSpan l_ts) return l_ts;
            if (a_Value is DateTime l_dt) return l_dt.TimeOfDay;
            if (TimeSpan.TryParse(a_Value.ToString().Trim(), CultureInfo.InvariantCulture, out TimeSpan l_r)) return l_r;
            DateTime? l_d = ToDateTimeNull(a_Value);
            return l_d?.TimeOfDay;
        }

        /// <summary>Stringa del valore, null per null/DBNull</summary>
        public static string ToString(object a_Value)
        {
            if (a_Value == null || a_Value == DBNull.Value) return null;
            if (a_Value is IFormattable l_f && !(a_Value is DateTime)) return l_f.ToString(null, CultureInfo.InvariantCulture);
            return a_Value.ToString();
        }

        /// <summary>Stringa del valore, "" per null/DBNull</summary>
        public static string ToStringNotNull(object a_Value)
        {
            return ToString(a_Value) ?? string.Empty;
        }

        /// <summary>Primo numero intero contenuto nel testo (es. "12/B" => 12)</summary>
        public static int? GetNumberFromString(string a_Value)
        {
            if (string.IsNullOrEmpty(a_Value)) return null;
            Match l_m = Regex.Match(a_Value, @"\d+");
            return l_m.Success ? int.Parse(l_m.Value, CultureInfo.InvariantCulture) : (int?)null;
        }
        #endregion

        #region DB
        /// <summary>Vero se il nome indica una colonna geometrica</summary>
        public static bool isGeometryColumnByName(string a_sColumnName)
        {
            if (string.IsNullOrEmpty(a_sColumnName)) return false;
            string l_n = a_sColumnName.Trim().Trim('"', '`', '[', ']').ToLowerInvariant();
            return l_n == "geom" || l_n == "the_geom" || l_n == "geometry" || l_n == "shape" || l_n == "wkb_geometry"
                || l_n.StartsWith("geom_") || l_n.EndsWith("_geom");
        }

        public static bool HasColumn(ref DataRow a_Row, string a_sColumnName)
        {
            return a_Row != null && a_Row.Table.Columns.Contains(a_sColumnName);
        }

        public static string ValidateName(string a_sName, MDBApplication a_Application)
        {
            return a_Application.DbProvider.ValidateName(a_sName);
        }

        public static string ValidateValue(object a_Value, MDBColumn a_Column)
        {
            return a_Column.Application.DbProvider.ValidateValue(a_Value, a_Column);
        }

        /// <summary>Differenze tra i valori delle proprieta' pubbliche leggibili di due oggetti</summary>
        public static IEnumerable<ModifiedValues> GetModifiedPropertyValues(object a_Old, object a_New)
        {
            if (a_Old == null || a_New == null) yield break;
            foreach (PropertyInfo l_prop in a_New.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && IsSimpleType(p.PropertyType)))
            {
                PropertyInfo l_oldProp = a_Old.GetType().GetProperty(l_prop.Name);
                if (l_oldProp == null) continue;
                object l_o = l_oldProp.GetValue(a_Old, null);
                object l_n = l_prop.GetValue(a_New, null);
                if (!Equals(l_o, l_n))
                    yield return new ModifiedValues { FieldName = l_prop.Name, OldValue = l_o, NewValue = l_n };
            }
        }

        private static bool IsSimpleType(Type a_Type)
        {
            Type l_t = Nullable.GetUnderlyingType(a_Type) ?? a_Type;
            return l_t.IsPrimitive || l_t.IsEnum || l_t == typeof(string) || l_t == typeof(decimal) || l_t == typeof(DateTime) || l_t == typeof(TimeSpan) || l_t == typeof(Guid);
        }

        /// <summary>Differenze tra due record (campi esclusi e colonne non della tabella ignorati)</summary>
        public static List<ModifiedValues> GetModifiedValues(IDictionary<string, object> a_Prev, IDictionary<string, object> a_Post, List<string> a_DisabledFields, EVTAFENColumns a_Columns)
        {
            var l_ret = new List<ModifiedValues>();
            if (a_Post == null) return l_ret;
            foreach (var l_kv in a_Post)
            {
                if (a_DisabledFields != null && a_DisabledFields.Any(f => string.Equals(f, l_kv.Key, StringComparison.OrdinalIgnoreCase))) continue;
                if (a_Columns != null && a_Columns.Count > 0 && !a_Columns.Cast<MDBColumn>().Any(c => string.Equals(c.Name, l_kv.Key, StringComparison.OrdinalIgnoreCase))) continue;
                object l_old = null;
                if (a_Prev != null)
                {
                    string l_key = a_Prev.Keys.FirstOrDefault(k => string.Equals(k, l_kv.Key, StringComparison.OrdinalIgnoreCase));
                    if (l_key != null) l_old = a_Prev[l_key];
                }
                object l_new = l_kv.Value;
                bool l_changed = l_old is byte[] l_ob && l_new is byte[] l_nb ? !l_ob.SequenceEqual(l_nb) : !Equals(Normalize(l_old), Normalize(l_new));
                if (l_changed)
                    l_ret.Add(new ModifiedValues { FieldName = l_kv.Key, OldValue = l_old, NewValue = l_new });
            }
            return l_ret;
        }

        private static object Normalize(object a_Value)
        {
            if (a_Value == null || a_Value == DBNull.Value) return null;
            if (a_Value is IConvertible && !(a_Value is string) && !(a_Value is DateTime) && !(a_Value is bool) && TryDouble(a_Value, out double l_d)) return l_d;
            return a_Value;
        }
        #endregion

        #region date
        /// <summary>
        /// Periodi di p_Range non coperti dai periodi indicati; un buco piu' corto della tolleranza e' ignorato.
        /// </summary>
        public static IEnumerable<DatePeriod> GetPeriodsGaps(DatePeriod a_Range, List<DatePeriod> a_Periods, TimeSpan a_Tolerance)
        {
            DateTime l_cursor = a_Range.Start;
            foreach (DatePeriod l_p in (a_Periods ?? new List<DatePeriod>()).Where(p => p.End >= a_Range.Start && p.Start <= a_Range.End).OrderBy(p => p.Start))
            {
                if (l_p.Start > l_cursor && l_p.Start - l_cursor > a_Tolerance)
                    yield return new DatePeriod(l_cursor, l_p.Start.AddDays(-1) < l_cursor ? l_p.Start : l_p.Start.AddDays(-1));
                if (l_p.End >= l_cursor)
                    l_cursor = l_p.End.AddDays(1);
            }
            if (l_cursor <= a_Range.End && a_Range.End.AddDays(1) - l_cursor > a_Tolerance)
                yield return new DatePeriod(l_cursor, a_Range.End);
        }
        #endregion

        #region file e testo
        /// <summary>"nome.ext" con indice n => "nome (n).ext"</summary>
        public static string ComposeFileName(string a_sFileName, int a_nIndex)
        {
            if (a_nIndex <= 0) return a_sFileName;
            string l_ext = Path.GetExtension(a_sFileName);
            string l_name = Path.GetFileNameWithoutExtension(a_sFileName);
            return string.Format("{0} ({1}){2}", l_name, a_nIndex, l_ext);
        }

        /// <summary>Estensione senza il punto, minuscola</summary>
        public static string GetExtensionFromFileName(string a_sFileName)
        {
            if (string.IsNullOrEmpty(a_sFileName)) return string.Empty;
            return Path.GetExtension(a_sFileName).TrimStart('.').ToLowerInvariant();
        }

        /// <summary>Sostituisce i caratteri non ammessi nei nomi file</summary>
        public static string RemoveSpecialCharsFileName(string a_sFileName, string a_sReplacement)
        {
            if (a_sFileName == null) return null;
            var l_invalid = new HashSet<char>(Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }));
            var l_sb = new StringBuilder();
            foreach (char c in a_sFileName)
                l_sb.Append(l_invalid.Contains(c) ? a_sReplacement : c.ToString());
            return l_sb.ToString();
        }

        /// <summary>Unisce due parti di un percorso/URL con un solo separatore</summary>
        public static string Combine(string a_sFirst, string a_sSecond)
        {
            if (string.IsNullOrEmpty(a_sFirst)) return a_sSecond;
            if (string.IsNullOrEmpty(a_sSecond)) return a_sFirst;
            char l_sep = a_sFirst.Contains("://") || a_sFirst.Contains("/") ? '/' : Path.DirectorySeparatorChar;
            return a_sFirst.TrimEnd('/', '\\') + l_sep + a_sSecond.TrimStart('/', '\\');
        }

        public static string MD5_Hash(string a_sText)
        {
            using (MD5 l_md5 = MD5.Create())
            {
                byte[] l_hash = l_md5.ComputeHash(Encoding.UTF8.GetBytes(a_sText ?? string.Empty));
                return string.Concat(l_hash.Select(b => b.ToString("x2")));
            }
        }

        /// <summary>Sostituisce i segnaposto {nome} del testo con i valori</summary>
        public static string ParseTemplateText(string a_sTemplate, Dictionary<string, object> a_Values)
        {
            if (string.IsNullOrEmpty(a_sTemplate) || a_Values == null) return a_sTemplate;
            return Regex.Replace(a_sTemplate, @"\{(\w+)\}", m =>
            {
                string l_key = a_Values.Keys.FirstOrDefault(k => string.Equals(k, m.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                return l_key == null ? m.Value : ToStringNotNull(a_Values[l_key]);
            });
        }

        /// <summary>Testo dell'e-mail di blocco dell'utente</summary>
        public static string Get_Email_Block_User(MDBApplication a_Application, string a_sUserName)
        {
            string l_title = a_Application.GetConfigValue("ApplicationTitle");
            return a_Application.GetEmailBodyWithTemplate(string.Format(
                "<p>L'utente <b>{0}</b> e' stato bloccato{1} il {2}.</p><p>Per lo sblocco rivolgersi all'amministratore.</p>",
                System.Net.WebUtility.HtmlEncode(a_sUserName), string.IsNullOrEmpty(l_title) ? "" : " in " + System.Net.WebUtility.HtmlEncode(l_title), DateTime.Now.ToString("dd/MM/yyyy HH:mm")));
        }

        /// <summary>Testo dell'e-mail di sblocco dell'utente</summary>
        public static string Get_Email_Sblock_User(MDBApplication a_Application, string a_sUserName)
        {
            string l_title = a_Application.GetConfigValue("ApplicationTitle");
            string l_url = a_Application.GetConfigValue("ApplicationUrl");
            return a_Application.GetEmailBodyWithTemplate(string.Format(
                "<p>L'utente <b>{0}</b> e' stato sbloccato{1} il {2}.</p>{3}",
                System.Net.WebUtility.HtmlEncode(a_sUserName), string.IsNullOrEmpty(l_title) ? "" : " in " + System.Net.WebUtility.HtmlEncode(l_title), DateTime.Now.ToString("dd/MM/yyyy HH:mm"),
                string.IsNullOrEmpty(l_url) ? "" : string.Format("<p><a href=\"{0}\">{0}</a></p>", l_url)));
        }
        #endregion

        #region geometria
        /// <summary>Trasforma un punto dallo SRID di origine a quello di destinazione</summary>
        public static GeomPoint ConvertPoint(GeomPoint a_Point, string a_sSourceSrid, string a_sTargetSrid)
        {
            if (a_Point == null || string.IsNullOrEmpty(a_sSourceSrid) || string.IsNullOrEmpty(a_sTargetSrid) || a_sSourceSrid.Trim() == a_sTargetSrid.Trim())
                return a_Point;
            // GeomPoint: lng = X, lat = Y nelle unita' dello SRID
            double[] l_xy = MDBProjection.Transform(a_sSourceSrid, a_sTargetSrid, a_Point.lng, a_Point.lat);
            return new GeomPoint(l_xy[1], l_xy[0]);
        }
        #endregion
    }
}
