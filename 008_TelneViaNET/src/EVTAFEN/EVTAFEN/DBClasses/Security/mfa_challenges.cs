/*
 * Maps a row of the $$s_auth_mfa_challenges table through column attributes on an EVTAFEN_DBClass.
 * It holds a challenge's user, application, hashed token and code (64 characters each), the code's
 * expiry, an attempt counter and a temporary GUID string of up to 50 characters.
 */
using System;
using TelneVia;

namespace BranoFen.EVTAFEN.Security
{
	[EVTAFEN_DBClass_Def(TableName = "$$s_auth_mfa_challenges")]
	public class mfa_challenges : EVTAFEN_DBClass
	{
		[EVTAFEN_DBColumn]
		public int id { get; set; }

		[EVTAFEN_DBColumn]
		public int id_application { get; set; }

		[EVTAFEN_DBColumn]
		public int user_id { get; set; }

		[EVTAFEN_DBColumn(Size = 64)]
		public string challenge_token_hash { get; set; }

		[EVTAFEN_DBColumn]
		public int? method_type { get; set; }

		[EVTAFEN_DBColumn(Size = 64)]
		public string mfa_code_hash { get; set; }

		[EVTAFEN_DBColumn]
		public DateTime? mfa_code_expires_at { get; set; }

		[EVTAFEN_DBColumn]
		public int mfa_attempts { get; set; }

		[EVTAFEN_DBColumn]
		public DateTime created_at { get; set; }

		[EVTAFEN_DBColumn(Size = 50)]
		public string temp_mfa_guid { get; set; }


		/// <summary>
		/// Both constructors call Initialize(this) after the base constructor, so either way of
		/// creating the object gets the same setup.
		/// </summary>
		public mfa_challenges() : base() { Initialize(this); }
		public mfa_challenges(EVTAFENApplication p_Application) : base(p_Application) { Initialize(this); }
	}
}
