using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace TelneVia
{
    /// <summary>
    /// Trasformazioni di coordinate con ProjNET a partire dalle stringhe proj4 (PROJ4_Defs):
    /// longlat, tmerc e merc (Web Mercator), con ellissoide/datum e parametri towgs84.
    /// </summary>
    internal static class MDBProjection
    {
        private static readonly CoordinateSystemFactory s_Factory = new CoordinateSystemFactory();
        private static readonly CoordinateTransformationFactory s_TransFactory = new CoordinateTransformationFactory();
        private static readonly Dictionary<string, CoordinateSystem> s_Cache = new Dictionary<string, CoordinateSystem>();
        // trasformazioni gia' costruite per coppia di sistemi (le esportazioni trasformano un punto alla volta)
        private static readonly Dictionary<Tuple<CoordinateSystem, CoordinateSystem>, ICoordinateTransformation> s_Transformations = new Dictionary<Tuple<CoordinateSystem, CoordinateSystem>, ICoordinateTransformation>();

        /// <summary>Sistema di coordinate dallo SRID (definito in PROJ4_Defs)</summary>
        public static CoordinateSystem FromSrid(string a_sSrid)
        {
            string l_proj4 = PROJ4_Defs.getBySRID(a_sSrid);
            if (l_proj4 == null)
                throw new MDBException("SRID " + a_sSrid + " not supported.");
            return FromProj4(l_proj4);
        }

        /// <summary>Sistema di coordinate da una stringa proj4</summary>
        public static CoordinateSystem FromProj4(string a_sProj4)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(a_sProj4, out CoordinateSystem l_cs)) return l_cs;
                l_cs = s_Factory.CreateFromWkt(ToWkt(a_sProj4));
                s_Cache[a_sProj4] = l_cs;
                return l_cs;
            }
        }

        public static double[] Transform(string a_sSourceSrid, string a_sTargetSrid, double a_X, double a_Y)
        {
            return Transform(FromSrid(a_sSourceSrid), FromSrid(a_sTargetSrid), a_X, a_Y);
        }

        public static double[] Transform(CoordinateSystem a_Source, CoordinateSystem a_Target, double a_X, double a_Y)
        {
            ICoordinateTransformation l_tr;
            var l_key = Tuple.Create(a_Source, a_Target);
            lock (s_Transformations)
            {
                if (!s_Transformations.TryGetValue(l_key, out l_tr))
                    s_Transformations[l_key] = l_tr = s_TransFactory.CreateFromCoordinateSystems(a_Source, a_Target);
            }
            (double x, double y) = l_tr.MathTransform.Transform(a_X, a_Y);
            return new[] { x, y };
        }

        private static Dictionary<string, string> Parse(string a_sProj4)
        {
            var l_ret = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string l_tok in a_sProj4.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string l_t = l_tok.TrimStart('+');
                int l_eq = l_t.IndexOf('=');
                if (l_eq < 0) l_ret[l_t] = "";
                else l_ret[l_t.Substring(0, l_eq)] = l_t.Substring(l_eq + 1);
            }
            return l_ret;
        }

        private static string D(double a_Value) { return a_Value.ToString("R", CultureInfo.InvariantCulture); }

        private static double Get(Dictionary<string, string> a_Pars, string a_sKey, double a_Default)
        {
            return a_Pars.TryGetValue(a_sKey, out string l_v) ? double.Parse(l_v, CultureInfo.InvariantCulture) : a_Default;
        }

        /// <summary>WKT OGC equivalente alla stringa proj4</summary>
        internal static string ToWkt(string a_sProj4)
        {
            Dictionary<string, string> l_p = Parse(a_sProj4);
            string l_proj = l_p.TryGetValue("proj", out string l_pj) ? l_pj : "longlat";

            double l_a, l_invf;
            string l_ellps = l_p.TryGetValue("ellps", out string l_e) ? l_e : (l_p.TryGetValue("datum", out string l_dt) && l_dt.Equals("WGS84", StringComparison.OrdinalIgnoreCase) ? "WGS84" : null);
            switch ((l_ellps ?? "").ToLowerInvariant())
            {
                case "grs80": l_a = 6378137; l_invf = 298.257222101; break;
                case "intl": l_a = 6378388; l_invf = 297; break;
                case "bessel": l_a = 6377397.155; l_invf = 299.1528128; break;
                case "wgs84": l_a = 6378137; l_invf = 298.257223563; break;
                default:
                    if (l_ellps != null && !l_p.ContainsKey("a"))
                        throw new MDBException("Ellipsoid '" + l_ellps + "' not supported.");
                    l_a = Get(l_p, "a", 6378137);
                    double l_b = Get(l_p, "b", l_a == 6378137 && !l_p.ContainsKey("b") ? 6356752.314245179 : l_a);
                    l_invf = l_b == l_a ? 0 : l_a / (l_a - l_b);
                    break;
            }
            string l_towgs = l_p.TryGetValue("towgs84", out string l_tw)
                ? ",TOWGS84[" + string.Join(",", l_tw.Split(',').Select(v => D(double.Parse(v, CultureInfo.InvariantCulture))).Concat(Enumerable.Repeat("0", Math.Max(0, 7 - l_tw.Split(',').Length)))) + "]"
                : (l_ellps != null && l_ellps.Equals("WGS84", StringComparison.OrdinalIgnoreCase) ? "" : ",TOWGS84[0,0,0,0,0,0,0]");
            string l_geog = string.Format("GEOGCS[\"GCS\",DATUM[\"D\",SPHEROID[\"S\",{0},{1}]{2}],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]",
                D(l_a), D(l_invf), l_towgs);

            switch (l_proj)
            {
                case "longlat":
                case "latlong":
                    return l_geog;
                case "tmerc":
                case "utm":
                    {
                        double l_lon0 = l_proj == "utm" ? (Get(l_p, "zone", 32) * 6 - 183) : Get(l_p, "lon_0", 0);
                        double l_k = l_proj == "utm" ? 0.9996 : Get(l_p, "k", Get(l_p, "k_0", 1));
                        double l_x0 = l_proj == "utm" ? 500000 : Get(l_p, "x_0", 0);
                        double l_y0 = l_proj == "utm" ? (l_p.ContainsKey("south") ? 10000000 : 0) : Get(l_p, "y_0", 0);
                        return string.Format("PROJCS[\"P\",{0},PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",{1}],PARAMETER[\"central_meridian\",{2}],PARAMETER[\"scale_factor\",{3}],PARAMETER[\"false_easting\",{4}],PARAMETER[\"false_northing\",{5}],UNIT[\"metre\",1]]",
                            l_geog, D(Get(l_p, "lat_0", 0)), D(l_lon0), D(l_k), D(l_x0), D(l_y0));
                    }
                case "merc":
                    if (l_p.ContainsKey("nadgrids") || (l_p.ContainsKey("a") && l_p.ContainsKey("b") && Get(l_p, "a", 0) == Get(l_p, "b", 1)))
                        return ProjectedCoordinateSystem.WebMercator.WKT;
                    return string.Format("PROJCS[\"P\",{0},PROJECTION[\"Mercator_1SP\"],PARAMETER[\"latitude_of_origin\",{1}],PARAMETER[\"central_meridian\",{2}],PARAMETER[\"scale_factor\",{3}],PARAMETER[\"false_easting\",{4}],PARAMETER[\"false_northing\",{5}],UNIT[\"metre\",1]]",
                        l_geog, D(Get(l_p, "lat_ts", 0)), D(Get(l_p, "lon_0", 0)), D(Get(l_p, "k", 1)), D(Get(l_p, "x_0", 0)), D(Get(l_p, "y_0", 0)));
                default:
                    throw new MDBException("Projection '" + l_proj + "' not supported.");
            }
        }
    }
}
