/*
 * Sends single plain-text emails by one of two routes: over SMTP with MailKit using settings from
 * an EmailServerInfo, or through Azure Communication Services. Both public methods report the
 * outcome as a string, which is empty on success or when nothing was sent and otherwise holds an
 * error text. On the SMTP route, SendMail builds a MimeMessage and hands it to DoSend, which
 * connects, optionally authenticates and sends. SendMail creates the client that DoSend uses and
 * disposes of it afterwards.
 */
#region Libraries

#region .NET Namespaces

using System;
using System.Collections.Generic;
using System.Net;

#endregion

#region Extension Namespaces

using MailKit.Security;
using MimeKit;
using MailKit.Net.Smtp;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using RenveFen.Tracer.Serilog.Adapters;
using Azure.Communication.Email;

#endregion

#endregion
namespace RenveFen.Utilities.Communications
{
	public static class EmailHelper
	{
		private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(EmailHelper));

        static void DoSend(EmailServerInfo server, MimeMessage message, SmtpClient smtpClient)
        {
            try
            {
                // The server certificate is accepted only when validation reported no SSL policy
                // errors.
                smtpClient.ServerCertificateValidationCallback = (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                if (server.UseSSL)
                {
                    // When UseSSL is true, TLS is requested from the moment of connection;
                    // otherwise SecureSocketOptions.None connects with no TLS at all, including no
                    // STARTTLS upgrade.
                    smtpClient.Connect(server.Address, server.Port, true);
                }
                else
                {
                    smtpClient.Connect(server.Address, server.Port, MailKit.Security.SecureSocketOptions.None);
                }
                // Credentials are sent only when the server advertises AUTH; if it does not,
                // sending goes ahead unauthenticated and no error is raised.
                if (server.UseAuthentication && smtpClient.Capabilities.HasFlag(MailKit.Net.Smtp.SmtpCapabilities.Authentication))
                {
                    NetworkCredential credential = new NetworkCredential(server.UserName, server.Password, server.Domain);
                    smtpClient.Authenticate(credential);
                }

                smtpClient.Send(message);

            }
            catch (Exception exception)
            {
                throw;
            }
        }

		public static string SendMail(EmailServerInfo server, string recipient, string recipientAddress, string subject, string body, string fromEmailName = null, string fromEmailAddress = null)
		{
			try
			{
				// When UseServer is false or recipientAddress is empty, nothing is sent and the
				// empty string is returned, which looks the same as success.
				if (server.UseServer)
				{
					var message = new MimeMessage();
					if (string.IsNullOrEmpty(fromEmailName))
					{
						fromEmailName = "RenveFen Notifications";
					}
					if (string.IsNullOrEmpty(fromEmailAddress))
					{
						fromEmailAddress = server.FromEmailAddress;
					}
					message.From.Add(new MailboxAddress(fromEmailName, fromEmailAddress));
					if (recipientAddress != "")
					{
						message.To.Add(new MailboxAddress(recipient, recipientAddress));
						message.Subject = subject;
						var bodyPart = new TextPart(MimeKit.Text.TextFormat.Plain)
						{
							Text = body
						};
						message.Body = bodyPart;
						try
						{
							using (var smtpClient = new SmtpClient())
							{
								DoSend(server, message, smtpClient);
							}
						}
						catch (Exception e)
						{
							// Walks to the innermost exception so the caller gets the root cause's
							// message, such as a socket failure wrapped by an outer exception.
							for (; e.InnerException != null; e = e.InnerException) { }
							return e.Message;
						}
					}
				}
				return string.Empty;

			}
			catch (Exception exception)
			{
				throw;
			}
		}

        public static string SendEmailViaAzureCommunicationsService(String recipient, String recipientAddress, String subject, String body)
		{
			try
			{
                EmailClient emailClient;
                EmailMessage emailMessage;
                EmailContent emailContent;
                emailClient = new EmailClient("endpoint=https://communication-resource.example/;accesskey=<access-key>");

                var emailSender = "DoNotReply@mailer.example";

                emailContent = new EmailContent(subject);
                emailContent.PlainText = body;

                List<EmailAddress> emailRecipients = new List<EmailAddress>() { new EmailAddress(recipientAddress, recipient) };

                emailMessage = new EmailMessage(emailSender, new EmailRecipients(emailRecipients), emailContent);

                // WaitUntil.Completed blocks until the service reports a final status; any status
                // other than Succeeded returns the HTTP reason phrase of the raw response instead
                // of the empty string.
                var emailSendOperation = emailClient.Send(Azure.WaitUntil.Completed, emailMessage);
                if (emailSendOperation.Value.Status != EmailSendStatus.Succeeded)
                {
                    return emailSendOperation.GetRawResponse().ReasonPhrase;
                }
                return string.Empty;

            }
			catch (Exception exception)
			{
				throw;
			}
		}
	}
}
