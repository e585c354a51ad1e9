/*
 * Sends email through MailKit from an EVTAFENEmailModel and resends failed messages recorded in
 * the SMTP log. Send fills gaps in the model from the application settings, checks and normalizes
 * the address lists, builds a MIME message and sends it. Whether or not the send works, it then
 * writes a log row through EVTAFENLogEmailSmtpUtils. ResendMailErrorsFromLogAsync reads the logged
 * failures for a date range and replays each one through Send.
 */
using TelneVia.DbProviderModels.Email;
using TelneVia.DBClasses.email;
using MimeKit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using MailKit.Net.Smtp;

namespace TelneVia.Email
{
    public static class MDBEMailUtils
    {
        /// <summary>
        /// Name of the log table; logging is skipped when the database has no table of this name.
        /// </summary>
        private static string TableLog { get => "log_email_smtp"; }

        /// <summary>
        /// Port used only when neither the model nor the application supplies one.
        /// </summary>
        private const int DefaultSmtpSSLPort = 587;

        /// <summary>
        /// Returns the id of the new log row, or 0 when nothing is logged; on failure the log row
        /// with the error text is written and then the exception is rethrown.
        /// </summary>
        public static int Send(EVTAFENEmailModel model)
        {
            string? errore = null;
            int res = 0;

            try
            {
                // The application's port is read before the fallback below, so a configured port
                // takes priority over 587.
                model.Port = model.Port ?? model.EVTAFENApp?.EMailHost_Port;

                // Semicolons become commas so both separators work; two recipients joined by a
                // semicolon become two comma-separated entries, and each is checked on its own. To
                // must not be null, whereas Cc and Bcc are only touched when they have a value.
                model.To = model.To.Replace(";", ",");
                if (model.To.Split(',').Any(x => !x.IsValidEmailAddress()))
                    throw new EVTAFENEndUserException("La mail del destinatario " + model.To + " non è valida");

                if (model.Cc.HasValue())
                {
                    model.Cc = model.Cc.Replace(";", ",");
                    if (model.Cc.Split(',').Any(x => !x.IsValidEmailAddress()))
                        throw new EVTAFENEndUserException("La mail del destinatario " + model.Cc + " non è valida");
                }
                if (model.Bcc.HasValue())
                {
                    model.Bcc = model.Bcc.Replace(";", ",");
                    if (model.Bcc.Split(',').Any(x => !x.IsValidEmailAddress()))
                        throw new EVTAFENEndUserException("La mail del destinatario " + model.Bcc + " non è valida");
                }
                if (!model.Port.HasValue)
                    model.Port = DefaultSmtpSSLPort;
                // From, the SMTP host and the credentials keep the model's value when there is one
                // and otherwise fall back to the application settings.
                model.From = model.From.HasValue() ? model.From : model.EVTAFENApp?.EMailFrom;
                model.SMTP = model.SMTP.HasValue() ? model.SMTP : model.EVTAFENApp?.EMailHost;
                model.SMTP_Password = model.SMTP_Password.HasValue() ? model.SMTP_Password : model.EVTAFENApp?.EMailHost_Password;
                model.SMTP_Username = model.SMTP_Username.HasValue() ? model.SMTP_Username : model.EVTAFENApp?.EMailHost_Username;
                // useSSL must have a value by this point, from the model or from the application,
                // because Connect below reads useSSL.Value.
                model.useSSL = model.useSSL ?? model.EVTAFENApp?.EMailHost_UseSSL;

                var builder = new BodyBuilder();

                if (model.IsHTML)
                    builder.HtmlBody = model.Body;
                else
                    builder.TextBody = model.Body;

                foreach (var x in model.Attachments)
                {
                    builder.Attachments.Add(x);
                }

                var message = new MimeMessage
                {
                    Body = builder.ToMessageBody(),
                    Subject = model.Subject
                };
                if (model.Bcc.HasValue())
                {
                    message.Bcc.AddRange(model.Bcc.Split(',').Select(x => new MailboxAddress(null, x)));
                }
                if (model.Cc.HasValue())
                {
                    message.Cc.AddRange(model.Cc.Split(',').Select(x => new MailboxAddress(null, x)));
                }
                message.From.Add(new MailboxAddress(model.FromAlias, model.From));
                message.To.AddRange(model.To.Split(',').Select(x => new MailboxAddress(null, x)));


                // The existing references are copied first, so the MessageId added below comes
                // last in References.
                if (model.References != null && model.References.Any())
                {
                    foreach (var reference in model.References)
                    {
                        message.References.Add(reference);
                    }
                }

                if (model.MessageId.HasValue())
                {
                    message.MessageId = model.MessageId;
                    message.References.Add(model.MessageId);
                }

                if (model.InReplyTo.HasValue())
                {
                    message.InReplyTo = model.InReplyTo;
                }


                using (var client = new SmtpClient())
                {
                    // The server certificate is accepted only when there are no SSL policy errors.
                    client.ServerCertificateValidationCallback = (s, c, h, e) => e == SslPolicyErrors.None;
                    client.Connect(model.SMTP, model.Port.Value, model.useSSL.Value);

                    // Authentication runs only when both the username and the password are
                    // present; otherwise the message is sent without logging in.
                    if (model.SMTP_Username.HasValue() && model.SMTP_Password.HasValue())
                        client.Authenticate(model.SMTP_Username, model.SMTP_Password);
                    client.Send(message);
                    client.Disconnect(true);
                }


            }
            catch (Exception ex)
            {
                // The error text is kept for the log row written in finally, and then the original
                // exception propagates unchanged.
                errore = ex.ToStringWithData();
                throw;
            }
            finally
            {
                // Runs on success and on failure, address validation failures included. On failure
                // res is set but never returned, because the exception is still propagating.
                if (!model.SkipLog && model.EVTAFENApp != null && model.EVTAFENApp.DbProvider.TableExist(TableLog))
                    res = EVTAFENLogEmailSmtpUtils.Create(model, errore);
            }

            return res;
        }

        /// <summary>
        /// Returns counts in which numOk plus numErrors equals numToResend, since each loaded row
        /// ends in exactly one of the two branches.
        /// </summary>
        public async static Task<ResendMailErrorsFromLogResponseModel> ResendMailErrorsFromLogAsync(EVTAFENApplication p_app, DateTime p_dateFrom, DateTime p_dateTo)
        {
            var l_logs = new MDB_DBClassList<DBClasses.email.log_email_smtp>(p_app);

            // Selects the rows with a non-null error whose data_invio lies in the inclusive range
            // from p_dateFrom to p_dateTo.
            await l_logs.Load_FromDBAsync("error is not null and data_invio >= " + p_app.Vv(p_dateFrom) + " and data_invio <= " + p_app.Vv(p_dateTo));
            ResendMailErrorsFromLogResponseModel res = new ResendMailErrorsFromLogResponseModel();
            res.numToResend = l_logs.Count;
            foreach (var mail in l_logs)
            {
                try
                {
                    // Rows are resent one after another and synchronously. A null port falls back
                    // as in Send, and a null usessl becomes false. SkipLog is not set here, so
                    // each attempt can add a new log row, and the original error row is left
                    // unchanged.
                    Send(new EVTAFENEmailModel()
                    {
                        SMTP = mail.smtp,
                        Bcc = mail.ccn,
                        Cc = mail.cc,
                        From = mail.from,
                        FromAlias = mail.fromalias,
                        To = mail.to,
                        Subject = mail.subject,
                        Body = mail.body,
                        IsHTML = mail.ishtml.GetValueOrDefault(),
                        SMTP_Username = mail.smtp_username,
                        SMTP_Password = mail.smtp_password,
                        Port = mail.port,
                        useSSL = mail.usessl.GetValueOrDefault(),
                        EVTAFENApp = p_app
                    });
                    res.numOk++;
                }
                catch (Exception ex)
                {
                    res.numErrors++;
                }
            }
            return res;
        }
    }


}
