/*
 * Gathers the contact details and pricing needed to notify a customer about an application,
 * flattening customer and application fields into one object.
 */
namespace NorlaRa.Domain.Site.Models.Visa
{
    public class VisaApplicationNotificationModel
    {
        public string CustomerName { get; set; }
        public string ApplicationNumber { get; set; }
        public int DialCode { get; set; }
        public string MobileNumber { get; set; }
        public string EmailId { get; set; }
        public int NumberOfAdults { get; set; }
        public decimal PackagePrice { get; set; }
        public decimal TotalAmount { get; set; }
    }
}
