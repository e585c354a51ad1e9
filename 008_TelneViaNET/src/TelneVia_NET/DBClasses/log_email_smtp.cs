/*
 * Maps a row of the log_email_smtp table that records one e-mail send: the SMTP server and
 * credentials, sender, recipients, subject, body, format, port and SSL flag, any error text, and
 * the send time in data_invio. Its columns follow SendEMail_Params field for field, with id, error
 * and data_invio added.
 */
using System;
using System.Linq;

namespace TelneVia.DBClasses
{
    [MDB_DBClass_Def(TableName = "log_email_smtp")]
    public class log_email_smtp : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }

        [MDB_DBColumn(Size =250)]
        public string smtp { get; set; }

        [MDB_DBColumn]
        public string from { get; set; }

        [MDB_DBColumn]
        public string fromalias { get; set; }

        [MDB_DBColumn]
        public string to { get; set; }

        [MDB_DBColumn]
        public string cc { get; set; }

        [MDB_DBColumn]
        public string ccn { get; set; }

        [MDB_DBColumn]
        public string subject { get; set; }
        
        [MDB_DBColumn]
        public string body { get; set; }

        [MDB_DBColumn]
        public bool? ishtml { get; set; }

        /// <summary>
        /// Only the number of attachments is kept, not their content. Like ishtml, usessl and port,
        /// it is nullable, so a row may leave it unset.
        /// </summary>
        [MDB_DBColumn]
        public int? attachments_num { get; set; }

        [MDB_DBColumn]
        public string smtp_username { get; set; }

        [MDB_DBColumn]
        public string smtp_password { get; set; }

        [MDB_DBColumn]
        public bool? usessl { get; set; }

        [MDB_DBColumn]
        public int? port { get; set; }

        [MDB_DBColumn]
        public string error { get; set; }

        [MDB_DBColumn]
        public DateTime data_invio { get; set; }

        public log_email_smtp()
        {
            Initialize(this);
        }
        public log_email_smtp(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
