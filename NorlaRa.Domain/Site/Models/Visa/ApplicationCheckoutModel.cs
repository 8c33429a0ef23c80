namespace NorlaRa.Domain.Site.Models.Visa
{
    /// <summary>
    /// What the payment gateway is told of an application.
    /// </summary>
    public class ApplicationCheckoutModel
    {
        public int ApplicationID { get; set; }
        public string ApplicationNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailId { get; set; }
        public decimal TotalAmount { get; set; }
    }
}
