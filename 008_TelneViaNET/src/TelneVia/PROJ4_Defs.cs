using System.Collections.Generic;

namespace TelneVia
{
	/// <summary>
	/// Definizioni dei sistemi di riferimento gestiti: stringa proj4, .prj ESRI e limiti validi (nelle unità dello SRID).
	/// </summary>
	public static class PROJ4_Defs
	{
		public class Srid
		{
			public string srid;
			public string desc;
			public string proj4;
			public string esriWkt;
			public double lat_min, lat_max, long_min, long_max;
		}

		private const string c_Degree = "PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]";
		private const string c_WGS84 = "GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]]," + c_Degree;
		private const string c_ETRS89 = "GEOGCS[\"GCS_ETRS_1989\",DATUM[\"D_ETRS_1989\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]]," + c_Degree;
		private const string c_RDN2008 = "GEOGCS[\"GCS_RDN2008\",DATUM[\"D_Rete_Dinamica_Nazionale_2008\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]]," + c_Degree;
		private const string c_MonteMario = "GEOGCS[\"GCS_Monte_Mario\",DATUM[\"D_Monte_Mario\",SPHEROID[\"International_1924\",6378388.0,297.0]]," + c_Degree;

		private static readonly Dictionary<string, Srid> m_Defs = new Dictionary<string, Srid>
		{
			["4326"] = new Srid { srid = "4326", desc = "WGS84", proj4 = "+proj=longlat +datum=WGS84 +no_defs", esriWkt = c_WGS84,
				lat_min = -90, lat_max = 90, long_min = -180, long_max = 180 },
			["3857"] = new Srid { srid = "3857", desc = "WGS84 / Pseudo-Mercator",
				proj4 = "+proj=merc +a=6378137 +b=6378137 +lat_ts=0 +lon_0=0 +x_0=0 +y_0=0 +k=1 +units=m +nadgrids=@null +wktext +no_defs",
				esriWkt = "PROJCS[\"WGS_1984_Web_Mercator_Auxiliary_Sphere\"," + c_WGS84 + ",PROJECTION[\"Mercator_Auxiliary_Sphere\"],PARAMETER[\"False_Easting\",0.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",0.0],PARAMETER[\"Standard_Parallel_1\",0.0],PARAMETER[\"Auxiliary_Sphere_Type\",0.0],UNIT[\"Meter\",1.0]]",
				lat_min = -20037508.34, lat_max = 20037508.34, long_min = -20037508.34, long_max = 20037508.34 },
			["3003"] = Tm("3003", "Monte Mario / Italy zone 1", "Monte_Mario_Italy_1", c_MonteMario, 9, 1500000, MonteMario),
			["3004"] = Tm("3004", "Monte Mario / Italy zone 2", "Monte_Mario_Italy_2", c_MonteMario, 15, 2520000, MonteMario),
			["32632"] = Tm("32632", "WGS84 / UTM zone 32N", "WGS_1984_UTM_Zone_32N", c_WGS84, 9, 500000, "+datum=WGS84"),
			["32633"] = Tm("32633", "WGS84 / UTM zone 33N", "WGS_1984_UTM_Zone_33N", c_WGS84, 15, 500000, "+datum=WGS84"),
			["25832"] = Tm("25832", "ETRS89 / UTM zone 32N", "ETRS_1989_UTM_Zone_32N", c_ETRS89, 9, 500000, "+ellps=GRS80 +towgs84=0,0,0,0,0,0,0"),
			["25833"] = Tm("25833", "ETRS89 / UTM zone 33N", "ETRS_1989_UTM_Zone_33N", c_ETRS89, 15, 500000, "+ellps=GRS80 +towgs84=0,0,0,0,0,0,0"),
			["6707"] = Tm("6707", "RDN2008 / UTM zone 32N", "RDN2008_UTM_Zone_32N", c_RDN2008, 9, 500000, "+ellps=GRS80"),
			["6708"] = Tm("6708", "RDN2008 / UTM zone 33N", "RDN2008_UTM_Zone_33N", c_RDN2008, 15, 500000, "+ellps=GRS80"),
		};

		private const string MonteMario = "+ellps=intl +towgs84=-104.1,-49.1,-9.9,0.971,-2.917,0.714,-11.68";

		/// <summary>
		/// Proiezione trasversa di Mercatore (scala 0.9996); limiti: fascia di 6° attorno al meridiano centrale, latitudini 0-84°N.
		/// </summary>
		private static Srid Tm(string a_sSrid, string a_sDesc, string a_sEsriName, string a_sGeogcs, int a_nCentralMeridian, int a_nFalseEasting, string a_sDatum)
		{
			return new Srid
			{
				srid = a_sSrid, desc = a_sDesc,
				proj4 = string.Format("+proj=tmerc +lat_0=0 +lon_0={0} +k=0.9996 +x_0={1} +y_0=0 {2} +units=m +no_defs", a_nCentralMeridian, a_nFalseEasting, a_sDatum),
				esriWkt = string.Format("PROJCS[\"{0}\",{1},PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",{2}.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",{3}.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]",
					a_sEsriName, a_sGeogcs, a_nFalseEasting, a_nCentralMeridian),
				lat_min = 0, lat_max = 9329005.18, long_min = a_nFalseEasting - 333978.56, long_max = a_nFalseEasting + 333978.56
			};
		}

		/// <summary>
		/// Stringa proj4 dello SRID, null se non gestito.
		/// </summary>
		public static string getBySRID(string a_sSrid)
		{
			return getPrjBySRID(a_sSrid)?.proj4;
		}

		/// <summary>
		/// Definizione completa dello SRID, null se non gestito.
		/// </summary>
		public static Srid getPrjBySRID(string a_sSrid)
		{
			return a_sSrid != null && m_Defs.TryGetValue(a_sSrid.Trim(), out Srid l_Srid) ? l_Srid : null;
		}
	}
}
