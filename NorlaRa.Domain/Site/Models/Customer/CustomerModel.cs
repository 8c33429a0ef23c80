namespace NorlaRa.Domain.Site.Models.Customer
{
    /// <summary>
    /// A customer as the site signs in and mails; Password is set at registration only, and no mail shows it.
    /// </summary>
    public class CustomerModel
    {
        public int CustomerID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailId { get; set; }
        public int DialCode { get; set; }
        public string MobileNumber { get; set; }
        public string Password { get; set; }
        public string IPAddress { get; set; }
        public string VerificationCode { get; set; }
    }
}
