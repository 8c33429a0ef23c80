namespace NorlaRa.Domain.Site.Models.Country
{
    /// <summary>
    /// A country as the destination and living pickers list it.
    /// </summary>
    public class CountrySelectModel
    {
        public string DestinationSlug { get; set; }
        public string CountrySlug { get; set; }
        public string Name { get; set; }
        public string ThreeLetterIsoCode { get; set; }
        public string TwoLetterIsoCode { get; set; }
        public bool PreSelectedDestination { get; set; }
    }
}
