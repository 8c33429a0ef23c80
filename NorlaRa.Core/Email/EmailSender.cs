/*
 * Sends one HTML email over SMTP. SendEmailAsync copies the subject and content of an EmailMessage
 * into a MailMessage and adds every To address. It then sends the message through an SmtpClient
 * set up from EmailConfiguration's server, port, SSL flag and optional login.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace NorlaRa.Core.Email
{
    /// <summary>
    /// SMTP settings, bound from the EmailConfiguration section of appsettings.json.
    /// </summary>
    public class EmailConfiguration
    {
        public string From { get; set; }
        public string SmtpServer { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool EnableSsl { get; set; }
    }

    public class EmailMessage
    {
        public List<string> To { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
    }

    public class EmailSender
    {
        public async Task SendEmailAsync(EmailConfiguration configuration, EmailMessage message)
        {
            // Content always goes out as HTML. Both the message and the client are disposed when
            // the send finishes or throws.
            using (var mail = new MailMessage { From = new MailAddress(configuration.From), Subject = message.Subject, Body = message.Content, IsBodyHtml = true })
            using (var client = new SmtpClient(configuration.SmtpServer, configuration.Port) { EnableSsl = configuration.EnableSsl })
            {
                // A null To list throws here, before anything is sent.
                message.To.ForEach(mail.To.Add);
                // Credentials are set only when a user name is given; otherwise the server is
                // contacted without any.
                if (!string.IsNullOrEmpty(configuration.UserName))
                {
                    client.Credentials = new NetworkCredential(configuration.UserName, configuration.Password);
                }
                await client.SendMailAsync(mail);
            }
        }
    }
}
