/*
 * Maps one operator's view record for a notification, linking id_notifica to an operator name,
 * with an optional view time and separate flags for a view in general and a view in a popup.
 */
using System;

namespace TelneVia
{
    [MDB_DBClass_Def(TableName = "$$notifiche_visualizzazioni")]
    public class MDBNotifiche_Visualizzazioni : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_notifica { get; set; }
        [MDB_DBColumn(Size=50)]
        public string operatore { get; set; }
        /// <summary>
        /// Nullable, unlike the creation time on the notification row, so the view time may be left
        /// empty.
        /// </summary>
        [MDB_DBColumn]
        public DateTime? data_ora_visualizzazione { get; set; }
        [MDB_DBColumn]
        public bool visualizzata { get; set; }
        [MDB_DBColumn]
        public bool visualizzata_in_popup { get; set; }

		public MDBNotifiche_Visualizzazioni() { }
        public MDBNotifiche_Visualizzazioni(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
		public MDBNotifiche_Visualizzazioni(MDBApplication p_Application, int p_id) : base(p_Application)
        {
            this.Initialize(this);
            this.Load_FromDB(p_id);
        }
    }
}
