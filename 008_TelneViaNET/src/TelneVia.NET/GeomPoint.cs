/*
 * Holds a latitude/longitude pair and converts it to and from WKT POINT text, where longitude is
 * written first as X and latitude second as Y.
 */
using System;

namespace TelneVia
{
	public class GeomPoint
	{

		public double lat { get; set; }
		public double lng { get; set; }


		public string WKT
		{

			get
			{
				// With lat 45.5 and lng 9.2 this gives "POINT(9.2 45.5)". Commas become dots for
				// cultures that use a decimal comma.
				return string.Format("POINT({0} {1})", lng.ToString().Replace(",", "."), lat.ToString().Replace(",", "."));
			}
		}

		public GeomPoint()
		{

		}

		public GeomPoint(double p_lat, double p_lng)
		{
			lat = p_lat;
			lng = p_lng;

		}

		public GeomPoint(string p_wkt)
		{
			// Accepts both "POINT (" and "POINT(". The first token is longitude and the second is
			// latitude.
			var lat_long = EVTAFENExtensions.Split(p_wkt.Replace("POINT (", "POINT(").Replace("POINT(", "").Replace(")", ""), " ");
			lat = EVTAFENUtilities.ToDouble(lat_long[1]);
			lng = EVTAFENUtilities.ToDouble(lat_long[0]);
		}

		/// <summary>
		/// Gets X and Y by round-tripping through the WKT text, so they equal lng and lat.
		/// </summary>
		public double GetX()
		{
			var coords = EVTAFENExtensions.Split(WKT.Replace("POINT(", "").Replace(")", ""), " ");
			return EVTAFENUtilities.ToDouble(coords[0]);
		}
		public double GetY()
		{
			var coords = EVTAFENExtensions.Split(WKT.Replace("POINT(", "").Replace(")", ""), " ");
			return EVTAFENUtilities.ToDouble(coords[1]);
		}


	}
}
