/*
 * Summarises the visa package chosen for an application, with separate adult and child fees
 * alongside validity and country text.
 */
using NorlaRa.Domain.Site.Enums;

namespace NorlaRa.Domain.Site.Models.Visa
{
    public class VisaApplicationPackageModel
    {
        public int VisaPackageID { get; set; }
        public string? EntryName { get; set; }
        public string? IssueName { get; set; }
        public string? StayValidity { get; set; }
        public string? VisaValidity { get; set; }
        public string? CountryName { get; set; }
        public decimal VisaFee { get; set; }
        public decimal ChildVisaFee { get; set; }
    }
}
