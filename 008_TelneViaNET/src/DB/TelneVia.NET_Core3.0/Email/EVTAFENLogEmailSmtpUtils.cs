/*
 * Writes one row to the SMTP email log and returns the id of that row. Create builds a
 * log_email_smtp bound to a new EVTAFENApplication on the model's connection string. It copies the
 * message, the server settings and the credentials, stores the error text, which is null when the
 * send succeeded, stamps data_invio with the database's Now and saves the row.
 */
using TelneVia.DbProviderModels.Email;
using TelneVia.DBClasses.email;

namespace TelneVia.Email
{
    public static class EVTAFENLogEmailSmtpUtils
    {
        public static int Create(EVTAFENEmailModel model, string? errore)
        {
            // Only the number of attachments is stored, not their content, so model.Attachments
            // must not be null.
            var reqSendSmtpMail_log = new log_email_smtp(new EVTAFENApplication(model.EVTAFENApp.ConnectionString))
            {
                attachments_num = model.Attachments.Count,
                body = model.Body,
                cc = model.Cc,
                ccn = model.Bcc,
                data_invio = model.EVTAFENApp.db.Now,
                error = errore,
                from = model.From,
                fromalias = model.FromAlias,
                ishtml = model.IsHTML,
                port = model.Port,
                smtp = model.SMTP,
                subject = model.Subject,
                to = model.To,
                smtp_password = model.SMTP_Password,
                smtp_username = model.SMTP_Username,
                usessl = model.useSSL
            };
            reqSendSmtpMail_log.Save_ToDB();

            return reqSendSmtpMail_log.id;
        }
    }
}
