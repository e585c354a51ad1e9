/*
 * Maps the $$S_Api_Paths table onto MDB_Api_Paths and offers a lighter read through
 * MDBApiAuthUtils.getApiEnableAsync. That method loads the table through the application's
 * DbProvider and projects each row into an ApiEnable holding id, path, action and description. Two
 * equality comparers over ApiEnable let callers compare or deduplicate such lists. apiCompare
 * matches on path, action and description, while apiComparePath matches on path and action only.
 * Both hash on path alone, which stays consistent with either definition of equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data;

namespace TelneVia.DBClasses.security
{
    [MDB_DBClass_Def(TableName = "$$S_Api_Paths")]
    public class MDB_Api_Paths : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn(Size=250)]
        public string path { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string action { get; set; }
        [MDB_DBColumn()]
        public string description { get; set; }
        /// <summary>
        /// This column is nullable, so a row may have no date here.
        /// </summary>
        [MDB_DBColumn()]
        public DateTime? forced_log_until { get; set; }
        [MDB_DBColumn()]
        public string controller { get; set; }
        [MDB_DBColumn()]
        public bool log_enabled { get; set; }
        [MDB_DBColumn()]
        public string parameters { get; set; }
        
 

        #region "========== C O S T R U T T O R I ========"
        public MDB_Api_Paths() : base()
        {
            Initialize(this);
        }

        public MDB_Api_Paths(MDBApplication p_Application) : base(p_Application)
        {
			Initialize(this);
        }
        #endregion
    }
    public static class MDBApiAuthUtils
    {
        /// <summary>
        /// The request sets only TableName and no Filter, so every row of the table is read. ToList
        /// enumerates the DataTable once, before the list is returned.
        /// </summary>
        public static async Task<IEnumerable<ApiEnable>> getApiEnableAsync(MDBApplication p_app)
        {
            var dt = await p_app.DbProvider.GetTableDataAsync(new DbProviderModels.GetData_Par() { TableName = "$$S_Api_Paths"});

            var rwApi = dt.AsEnumerable();

            // id goes through Convert.ToInt16, so a stored value must fit in -32768..32767 or the
            // conversion throws OverflowException. Convert.ToString turns a DBNull column into an
            // empty string.
            return rwApi.Select(rw => new ApiEnable()
            {
                path = System.Convert.ToString(rw["path"]),
                id = System.Convert.ToInt16(rw["id"]),
                description = System.Convert.ToString(rw["description"]) == null ? ""
                    : System.Convert.ToString(rw["description"]),
                action = System.Convert.ToString(rw["action"]),
            }).ToList();

        }
    }
    public class ApiEnable
    {
        public int id { get; set; }
        public string path { get; set; }
        public string action { get; set; }
        public string description { get; set; }
    } 
    /// <summary>
    /// Ignores id, so two entries read from different rows count as equal when their texts match.
    /// </summary>
    public class apiCompare : System.Collections.Generic.IEqualityComparer<ApiEnable>
    {
        public apiCompare()
        {

        }

        /// <summary>
        /// Compares with ordinal string ==, so case differences make entries unequal. Both
        /// arguments must be non-null, since their members are read directly.
        /// </summary>
        public bool Equals(ApiEnable x, ApiEnable y)
        {
            //Check whether the compared objects reference the same data.
            if (x.path == y.path &&
                x.action == y.action &&
                x.description == y.description)
                return true;
            else
                return false;
        }

        // If Equals() returns true for a pair of objects
        // then GetHashCode() must return the same value for these objects.
        public int GetHashCode(ApiEnable obj)
        {
            //Check whether the object is null
            if (Object.ReferenceEquals(obj, null)) return 0;
            // The hash works as (h * 397) ^ h, where h is the hash of path. It depends on path
            // only, so entries that are equal here always share a hash. A null path throws here.
            return obj.path.GetHashCode() * 397 ^ obj.path.GetHashCode();
        }

    }
    /// <summary>
    /// Works like apiCompare but ignores description. Entries with the same path and action count
    /// as one, for example in Distinct or Except.
    /// </summary>
    public class apiComparePath : System.Collections.Generic.IEqualityComparer<ApiEnable>
    {
        public apiComparePath()
        {
            
        }

        public bool Equals(ApiEnable x, ApiEnable y)
        {
            //Check whether the compared objects reference the same data.
            if (x.path == y.path &&
                x.action == y.action)   
                return true;
            else
                return false;
        }

        // If Equals() returns true for a pair of objects 
        // then GetHashCode() must return the same value for these objects.
        public int GetHashCode(ApiEnable obj)
        {
            //Check whether the object is null
            if (Object.ReferenceEquals(obj, null)) return 0;
            // This is the same path-only hash as apiCompare, and it agrees with this looser Equals
            // as well.
            return obj.path.GetHashCode() * 397 ^ obj.path.GetHashCode();
        }

    }
}
