/*
 * Sends three kinds of email by loading an HTML template from the email-templates folder under the
 * application root, filling its ##Name## placeholders from the given model, and sending the result
 * to the recipient's address with the injected EmailConfiguration. Each method follows the same
 * read, replace, send order and has no error handling, so a missing template or a failed send
 * surfaces to the caller.
 */
using Microsoft.Extensions.Options;
using NorlaRa.Core.Email;
using NorlaRa.Core.Extensions;
using NorlaRa.Core.Helper;
using NorlaRa.Domain.Site.Models.Customer;
using NorlaRa.Domain.Site.Models.Visa;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace NorlaRa.WebUtility.Services.Notification
{
    public class NotificationHelper : INotificationHelper
    {
        private readonly EmailConfiguration _emailConfiguration;

        public NotificationHelper(IOptions<EmailConfiguration> emailConfiguration)
        {
            // Options are read once at construction, so this instance does not see configuration
            // changes made after that.
            _emailConfiguration = emailConfiguration.Value;
        }

        public async Task CustomerRegistration(CustomerModel customer)
        {
            string path = Path.Combine(Utility.RootPath, ApplicationFolders.EmailTemplates, "customerregistration.html");
            // Keys must match the template's placeholders exactly, including the surrounding ##
            // marks.
            IDictionary<string, string> values = new Dictionary<string, string>
            {
                {"##EmailID##", customer.EmailId},
                {"##CustomerName##", customer.FirstName+" "+ customer.LastName},
                {"##MobileNumber##", "+"+customer.DialCode+customer.MobileNumber},
                {"##Password##", "********"}
            };

            // The template is read from disk on every call; File.ReadAllText throws if the file is
            // missing.
            string mailText = File.ReadAllText(path);
            mailText = mailText.ReplaceValues(values);
            EmailMessage emailMessage = new EmailMessage
            {
                To = new List<string> { customer.EmailId},
                Subject = "Welcome to Bluepeak Holidays",
                Content = mailText
            };
            // A new EmailSender is created for each message and is given the configuration
            // explicitly.
            var emailSender = new EmailSender();
            await emailSender.SendEmailAsync(_emailConfiguration, emailMessage);
        }

        public async Task VisaApplication(VisaApplicationNotificationModel visaApplication)
        {
            string path = Path.Combine(Utility.RootPath, ApplicationFolders.EmailTemplates, "visaapplication.html");
            IDictionary<string, string> values = new Dictionary<string, string>
            {
                {"##CustomerName##", visaApplication.CustomerName},
                {"##EmailID##", visaApplication.EmailId},
                {"##MobileNumber##", "+"+visaApplication.DialCode+visaApplication.MobileNumber},
                {"##ApplicationNumber##", visaApplication.ApplicationNumber},
                {"##NumberOfAdults##", Convert.ToString(visaApplication.NumberOfAdults)},
                {"##PackagePrice##", Convert.ToString(visaApplication.PackagePrice)},
                {"##TotalAmount##", Convert.ToString(visaApplication.TotalAmount)}
            };

            string mailText = File.ReadAllText(path);
            mailText = mailText.ReplaceValues(values);
            // The message goes to the address on the application model, not to a customer record.
            EmailMessage emailMessage = new EmailMessage
            {
                To = new List<string> { visaApplication.EmailId },
                Subject = " Visa application has been received",
                Content = mailText
            };
            var emailSender = new EmailSender();
           await emailSender.SendEmailAsync(_emailConfiguration, emailMessage);
        }

        public async Task VerificationCode(CustomerModel customer, string code)
        {
            string path = Path.Combine(Utility.RootPath, ApplicationFolders.EmailTemplates, "verificationcode.html");
            IDictionary<string, string> values = new Dictionary<string, string>
            {
                {"##CustomerName##", customer.FirstName+" "+ customer.LastName},
                {"##VerificationCode##", code},
            };

            string mailText = File.ReadAllText(path);
            mailText = mailText.ReplaceValues(values);
            EmailMessage emailMessage = new EmailMessage
            {
                To = new List<string> { customer.EmailId },
                Subject = "Password reset verification code",
                Content = mailText
            };
            var emailSender = new EmailSender();
            await emailSender.SendEmailAsync(_emailConfiguration, emailMessage);
        }
    }
}
