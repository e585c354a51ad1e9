// Stand-in for DotSpatial.Projections (not served as a package): ProjectionInfo.FromProj4String and
// Reproject.ReprojectPoints, the only members TelneVia's KML/GeoJSON/SHP exports call.
// The transformation is done by the served package ProjNET (through TelneVia.MDBProjection).
using System;
using ProjNet.CoordinateSystems;

namespace DotSpatial.Projections
{
    /// <summary>Sistema di riferimento costruito da una stringa proj4</summary>
    internal class ProjectionInfo
    {
        internal CoordinateSystem CoordinateSystem { get; private set; }

        public string Proj4String { get; private set; }

        public static ProjectionInfo FromProj4String(string a_sProj4)
        {
            if (string.IsNullOrEmpty(a_sProj4))
                throw new ArgumentException("proj4 string is empty.", nameof(a_sProj4));
            return new ProjectionInfo { Proj4String = a_sProj4, CoordinateSystem = TelneVia.MDBProjection.FromProj4(a_sProj4) };
        }
    }

    internal static class Reproject
    {
        /// <summary>
        /// Trasforma sul posto i punti xy (coppie x,y consecutive) da source a dest, a partire dal punto startIndex per numPoints punti.
        /// Le quote z non cambiano (trasformazione planimetrica).
        /// </summary>
        public static void ReprojectPoints(double[] xy, double[] z, ProjectionInfo source, ProjectionInfo dest, int startIndex, int numPoints)
        {
            if (source.Proj4String == dest.Proj4String) return;
            for (int i = startIndex; i < startIndex + numPoints; i++)
            {
                double[] l_r = TelneVia.MDBProjection.Transform(source.CoordinateSystem, dest.CoordinateSystem, xy[2 * i], xy[2 * i + 1]);
                xy[2 * i] = l_r[0];
                xy[2 * i + 1] = l_r[1];
            }
        }
    }
}
