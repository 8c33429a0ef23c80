/*
 * Summarises one visa application: who applied, how many travellers, the pricing, and the progress
 * of both the application and its payment.
 */
using NorlaRa.Domain.Site.Enums;

namespace NorlaRa.Domain.Site.Models.Visa
{
    public class VisaApplicationModel
    {
        public int ApplicationID { get; set; }
        public string ApplicationNumber { get; set; }
        public string DateOfTravel { get; set; }
        public int CustomerID { get; set; }
        public decimal PackagePrice { get; set; }
        public int NumberOfAdults { get; set; }
        public int NumberOfChilds { get; set; }
        public decimal TotalAmount { get; set; }
        public ApplicationStatus ApplicationStatus { get; set; }
        /// <summary>
        /// Defaults to Pending (0), whereas ApplicationStatus defaults to 0, which names no member.
        /// </summary>
        public PaymentStatus PaymentStatus { get; set; }
    }
}
