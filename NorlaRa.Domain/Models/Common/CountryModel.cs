/*
 * Carries one country's name, ISO codes and dial code (as text and as a number), plus display
 * order, expected phone number length and whether it is published.
 */
namespace NorlaRa.Domain.Models.Common
{
    /// <summary>
    /// A published country with its dial code.
    /// </summary>
    public class CountryModel
    {
        public int CountryID { get; set; }
        public string Name { get; set; }
        public string TwoLetterIsoCode { get; set; }
        public string ThreeLetterIsoCode { get; set; }
        public string DialCode { get; set; }
        public int NumericDialCode { get; set; }
        public int DisplayOrder { get; set; }
        public int NumericIsoCode { get; set; }
        public int PhoneNumberLength { get; set; }
        public bool Published { get; set; }
    }
}
