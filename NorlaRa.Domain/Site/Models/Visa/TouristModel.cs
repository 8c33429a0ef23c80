/*
 * Describes one traveller in a visa application, linked by ApplicationID and VisaPackageID, with
 * dates and document fields held as nullable strings.
 */
namespace NorlaRa.Domain.Site.Models.Visa
{
    public class TouristModel
    {
        public int TouristID { get; set; }
        public int ApplicationID { get; set; }
        public int VisaPackageID { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int DialCode { get; set; }
        public string MobileNumber { get; set; }
        public string EmailId { get; set; }
        /// <summary>
        /// Dates are kept as text, so format checks and parsing happen outside this model.
        /// </summary>
        public string? DateOfBirth { get; set; }
        public string? Occupation { get; set; }
        public string? Designation { get; set; }
        public string? PassportNumber { get; set; }
        public string? PassportExpiryDate { get; set; }
        public string? DateOfTravel { get; set; }
        public string? Photograph { get; set; }
        public string? PassportFrontPage { get; set; }
        public string? PassportBioPage { get; set; }
        public bool IsPrimary { get; set; }
        public bool IsChild { get; set; }
        /// <summary>
        /// A plain int rather than the SubmitType enum; when cast, 1 is SaveOnly and 2 is
        /// SaveAndContinue.
        /// </summary>
        public int SubmitType { get; set; }
    }
}
