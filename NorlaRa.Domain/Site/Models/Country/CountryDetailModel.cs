/*
 * Carries a country's name for display alongside its visa packages.
 */
namespace NorlaRa.Domain.Site.Models.Country
{
    public class CountryDetailModel
    {
        public string Name { get; set; }
    }
}
