/*
 * Record for a vehicle unavailability shown as an appointment. It inherits ID, START, END and the
 * other appointment fields from MDB_AppointmentBase and adds the vehicle id, the unavailability
 * type and display text. The added properties carry no column attributes;
 * MDB_lp_indisponibilita_mezzi_Appointment fills them from its joined query.
 */
using System;
using System.Data;

namespace TelneVia.DBClasses.loc
{
    [Serializable]
    [MDB_DBClass_Def(TableName = "lp_indisponibilita_mezzi")]
    public class MDB_lp_indisponibilita_mezzi: MDB_AppointmentBase
    {
        #region === Properties ===
        public int id_mezzo
        {
            get;
            set;
        }
        
        /// <summary>
        /// Set to "mezzo" by the appointment source, the counterpart of "operatore" in the operator
        /// class.
        /// </summary>
        public string entita
        {
            get;
            set;
        }
        
        /// <summary>
        /// Vehicle description, followed by " - " and the plate when the plate is not empty.
        /// </summary>
        public string desc_entita
        {
            get;
            set;
        }
        
        public int id_tipo_indisponibilita
        {
            get;
            set;
        }
        
        public string desc_tipo_indisponibilita
        {
            get;
            set;
        }

        /// <summary>
        /// Color text read from the unavailability type.
        /// </summary>
        public string colore_tipo_indisponibilita
        {
            get;
            set;
        }
        #endregion

        #region === Constructors === 

        public MDB_lp_indisponibilita_mezzi()
		{
			Initialize(this);
		}

        public MDB_lp_indisponibilita_mezzi(MDBApplication p_app)
            : base(p_app)
		{
			Initialize(this);
		}

        /// <summary>
        /// Initialize before Load_FromDB, as in the other constructors.
        /// </summary>
        public MDB_lp_indisponibilita_mezzi(MDBApplication p_app, DataRow p_dr) : base(p_app)
        {
            Initialize(this);
            Load_FromDB(p_dr);
        }
        #endregion
    }
}
