/*
 * Defines a user record for database persistence. The class attribute names the table and the key
 * column and turns on history, and each property with the column attribute maps to a column, some
 * with a declared size. The groups collection has no column attribute, so it is outside that
 * mapping. Both constructors run the base constructor first and then call Initialize on the new
 * instance.
 */
using System;
using System.Collections.Generic;

namespace TelneVia
{
    [EVTAFEN_DBClass_Def(TableName = "$$S_Users", KeyFieldName = "ID", HistoryEnabled = true)]
    public class EVTAFEN_User: EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn]
        public int ID { get; set; }
        [EVTAFEN_DBColumn(Size = 50)]
        public string Name { get; set; }
        [EVTAFEN_DBColumn(Size = 50)]
        public string Password { get; set; }
        [EVTAFEN_DBColumn]
        public bool Enabled { get; set; }
        [EVTAFEN_DBColumn]
        public int LanguageID { get; set; }
        [EVTAFEN_DBColumn(Size = 255)]
        public string FirstName { get; set; }
        [EVTAFEN_DBColumn(Size = 255)]
        public string LastName { get; set; }
        [EVTAFEN_DBColumn(Size = 150)]
        public string EMail { get; set; }
        [EVTAFEN_DBColumn(Size = 100)]
        public string Picture { get; set; }
        [EVTAFEN_DBColumn]
        public string Token { get; set; }
        /// <summary>
        /// Nullable, so a user can exist without any recorded password change.
        /// </summary>
        [EVTAFEN_DBColumn]
        public DateTime? DateChangePassword { get; set; }
        [EVTAFEN_DBColumn]
        public DateTime? LastLogon { get; set; }
        /// <summary>
        /// Nullable, so a user need not be linked to an authentication provider.
        /// </summary>
        [EVTAFEN_DBColumn]
        public int? id_auth_provider { get; set; }
        [EVTAFEN_DBColumn(Size = 50)]
        public string mfa_guid { get; set; }
        [EVTAFEN_DBColumn]
        public int attempts_incorrect_password { get; set; }
        [EVTAFEN_DBColumn]
        public bool is_locked { get; set; }
        [EVTAFEN_DBColumn]
        public DateTime? creation_date { get; set; }
        [EVTAFEN_DBColumn]
        public DateTime? disabling_date { get; set; }
        [EVTAFEN_DBColumn]
        public string password_history { get; set; }
        [EVTAFEN_DBColumn]
        public string locked_note { get; set; }
        [EVTAFEN_DBColumn]
        public int? id_entity_category { get; set; }

        /// <summary>
        /// This is the only property without the column attribute, so it is not mapped to a column
        /// of the table.
        /// </summary>
        public IEnumerable<EVTAFEN_Group> groups { get; set; }

        /// <summary>
        /// Both token columns allow 2048 characters, the largest size declared on this class.
        /// </summary>
        [EVTAFEN_DBColumn(Size = 2048)]
        public string access_token { get; set; }
        [EVTAFEN_DBColumn(Size = 2048)]
        public string refresh_token { get; set; }
        #region "Constructors"

        public EVTAFEN_User():base()
        {
            // Runs after the base constructor, so base-class setup is already done when Initialize
            // sees this instance.
            Initialize(this);
        }
        public EVTAFEN_User(EVTAFENApplication p_Application):base(p_Application)
        {
            Initialize(this);
        }
        #endregion
    }
}
