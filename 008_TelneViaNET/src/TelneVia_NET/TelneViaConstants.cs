/*
 * Holds a job-type constant and SendEMail_Params, which gathers everything for one e-mail send:
 * the SMTP server, credentials, port and SSL flag, the sender, recipients, subject, body, HTML
 * flag, attachments, the application, and a SkipLog flag.
 */
using System.Collections.Generic;

namespace TelneVia
{
    public class HangFire_Tipologie
    {
        // reminder
        public const string Reminder_Note = "reminder_note";
    }

    public class SendEMail_Params
    {
        public string SMTP { get; set; }
        public string From { get; set; }
        public string FromAlias { get; set; }
        public string To { get; set; }
        public string Cc { get; set; }
        public string Ccn { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsHTML { get; set; }
        public List<System.Net.Mail.Attachment> Attachments { get; set; }
        public string SMTP_Username { get; set; }
        public string SMTP_Password { get; set; }
        public bool useSSL { get; set; }
        /// <summary>
        /// Port is nullable, so a send may leave it unset.
        /// </summary>
        public int? Port { get; set; }
        public MDBApplication MDBApp { get; set; }
        public bool SkipLog { get; set; }
    }


}
