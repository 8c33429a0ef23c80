/*
 * Describes one visa package offered for a country, with its type, validity, processing time, fee,
 * and marketing text such as key points and a badge.
 */
using NorlaRa.Domain.Site.Enums;

namespace NorlaRa.Domain.Site.Models.Visa
{
    public class VisaPackageModel
    {
        public int VisaPackageID { get; set; }
        public int CountryID { get; set; }
        public string? PackageName { get; set; }
        public string? EntryName { get; set; }
        public string? ExtraText { get; set; }
        public string? ProcessingTime { get; set; }
        /// <summary>
        /// The visa type appears twice, as this identifier and as the VisaType text.
        /// </summary>
        public int VisaTypeID { get; set; }
        public string? VisaType { get; set; }
        public string? VisaIssueType { get; set; }
        public string? StayValidity { get; set; }
        public string? VisaValidity { get; set; }
        public decimal VisaFee { get; set; }
        public string? KeyPoints { get; set; }
        public string? BadgeText { get; set; }
    }
}
