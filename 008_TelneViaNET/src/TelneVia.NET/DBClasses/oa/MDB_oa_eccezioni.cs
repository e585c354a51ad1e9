/*
 * Maps a row of the oa_eccezioni table onto typed properties through the MDB_DBColumn attributes
 * and the MDB_DBClass base, and deletes rows matched on three columns. The DataRow constructor
 * first calls Initialize and then fills the object from that row. Delete_FromDB does not read the
 * instance's own property values. It uses only the values passed to it.
 */
using System;
using System.Data;

namespace TelneVia.oa
{
    [MDB_DBClass_Def(TableName = "oa_eccezioni")]
    public class MDB_oa_eccezioni : MDB_DBClass
    {
        #region Instance Fields

        [MDB_DBColumn]
        public int id { get; set; }

        [MDB_DBColumn]
        public int id_tipo_entita { get; set; }

        [MDB_DBColumn(Size = 150)]
        public string chiave_entita { get; set; }

        [MDB_DBColumn]
        public DateTime data { get; set; }
        
        [MDB_DBColumn]
        public bool chiuso { get; set; }
        
        [MDB_DBColumn]
        public TimeSpan inizio { get; set; }
        
        [MDB_DBColumn]
        public TimeSpan fine { get; set; }
        
        [MDB_DBColumn]
        public string note { get; set; }
       
        #endregion

        #region Constructors

        public MDB_oa_eccezioni() : base()
        {
        }

        public MDB_oa_eccezioni(MDBApplication p_Application)
            : base(p_Application)
        {
            this.Initialize(this);          
        }

        public MDB_oa_eccezioni(MDBApplication p_Application, DataRow p_dr)
            : base(p_Application)
        {
            this.Initialize(this);
            // Runs after Initialize(this), in the same order the other constructor uses, so the
            // row is read into an object that has already been through Initialize.
            this.Load_FromDB(p_dr);
        }

        #endregion


        #region Methods
        /// <summary>
        /// Builds an MDBMap of column name to value for data, id_tipo_entita and chiave_entita,
        /// then passes it with TableName to the application's DbProvider.Delete. The map keys are
        /// spelled the same as the mapped properties.
        /// </summary>
        public void Delete_FromDB(DateTime pdata, int ptipoEntita, string pchiaveEntita)
        {
            MDBMap mDBMap = new MDBMap();
            mDBMap.Add("data", pdata);
            mDBMap.Add("id_tipo_entita", ptipoEntita);
            mDBMap.Add("chiave_entita", pchiaveEntita);

            m_mdbApplication.DbProvider.Delete(this.TableName, mDBMap);
        }
        #endregion
    }
}
