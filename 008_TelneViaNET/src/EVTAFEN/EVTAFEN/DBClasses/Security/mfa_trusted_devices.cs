/*
 * Maps a row of the $$s_auth_mfa_trusted_devices table onto an EVTAFEN_DBClass. Each row ties a
 * user and application to a hashed device token of up to 64 characters, with optional
 * trusted-until and last-seen timestamps.
 */
using System;
using TelneVia;

namespace BranoFen.EVTAFEN.Security
{
	[EVTAFEN_DBClass_Def(TableName = "$$s_auth_mfa_trusted_devices")]
	public class mfa_trusted_devices : EVTAFEN_DBClass
	{
		[EVTAFEN_DBColumn]
		public int id { get; set; }

		[EVTAFEN_DBColumn]
		public int id_application { get; set; }

		[EVTAFEN_DBColumn]
		public int user_id { get; set; }

		[EVTAFEN_DBColumn(Size = 64)]
		public string device_token_hash { get; set; }

		[EVTAFEN_DBColumn]
		public DateTime? trusted_until { get; set; }

		[EVTAFEN_DBColumn]
		public DateTime? last_seen_at { get; set; }

		[EVTAFEN_DBColumn]
		public DateTime created_at { get; set; }


		public mfa_trusted_devices() : base() { Initialize(this); }
		public mfa_trusted_devices(EVTAFENApplication p_Application) : base(p_Application) { Initialize(this); }
	}
}
