/*
 * Holds the fields of one email: the addresses as strings, subject, body, threading headers, SMTP
 * host, port, credentials and SSL flag, along with the application and a SkipLog switch.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels.Email
{
    public class MDBEmailModel
    {
        public string Bcc { get; set; }
        public string Body { get; set; }
        public string Cc { get; set; }
        public string From { get; set; }
        public string FromAlias { get; set; }
        public string MessageId { get; set; }
        public string InReplyTo { get; set; }
        public IEnumerable<string> References { get; set; }
        public MDBApplication EVTAFENApp { get; set; }
        /// <summary>
        /// Port and useSSL are nullable, so an unset value can be told apart from zero or false.
        /// </summary>
        public int? Port { get; set; }
        public bool SkipLog { get; set; }
        public string SMTP { get; set; }
        public string SMTP_Username { get; set; }
        public string SMTP_Password { get; set; }
        public string Subject { get; set; }
        public string To { get; set; }
        public bool? useSSL { get; set; }
        /// <summary>
        /// Attachments starts as an empty list and IsHTML starts as true, so a model built without
        /// setting them has no attachments and is marked HTML.
        /// </summary>
        public List<string> Attachments { get; set; } = new List<string>();
        public bool IsHTML { get; set; } = true;
    }
}
