/*
 * Exposes coordinate reference system records to COM clients: ReferenceSystem carries four public
 * values that its getters return, and ReferenceSystemsArray is a list of them that COM callers
 * walk with GetCount and Get.
 */
using System;
using System.Collections.Generic;
using OSGeo.MapGuide;
using OSGeo.FDO;
using OSGeo.FDO.Commands;
using OSGeo.FDO.Common;
using OSGeo.FDO.Connections;
using OSGeo.FDO.Connections.Capabilities;
using OSGeo.FDO.Expression;
using OSGeo.FDO.Filter;
using OSGeo.FDO.Geometry;
using OSGeo.FDO.Schema;
using OSGeo.FDO.Spatial;
using System.Runtime.InteropServices;

namespace FDO_Com
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients see only the members of the default interface
    /// IReferenceSystem, not a generated class interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None),
    ComDefaultInterface(typeof(IReferenceSystem)),
    Guid("F1D279FF-08D7-4367-B079-1DC7B29C6E33"),
    ComVisible(true)]
    public class ReferenceSystem : IReferenceSystem
    {
        /// <summary>
        /// Filled in directly by .NET code; each getter returns its field unchanged, so unset
        /// strings come back null and the EPSG code 0.
        /// </summary>
        public string sCsCode;
        public int iEpsgCode;
        public string sAutoCADDescription;
        public string sMDBVDescription;
        ///<inheritdoc />
        public string GetCsCode()
        {
            return sCsCode;
        }
        public int GetEpsgCode()
        {
            return iEpsgCode;
        }
        public string GetAutoCADDescription()
        {
            return sAutoCADDescription;
        }
        public string GetMDBVDescription()
        {
            return sMDBVDescription;
        }
    }

    [ClassInterface(ClassInterfaceType.None),
    ComDefaultInterface(typeof(IReferenceSystemsArray)),
    Guid("F683CDAD-90FB-4DDB-9280-89A6031FC96D"),
    ComVisible(true)]
    public class ReferenceSystemsArray : List<ReferenceSystem>, IReferenceSystemsArray
    {
        /// <summary>
        /// Uses the List indexer, so an index outside 0 to Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ReferenceSystem Get(int idx)
        {
            return this[idx];
        }

        public int GetCount()
        {
            return this.Count;
        }
    }
}
