/*
 * Groups a country's optional detail with its list of visa packages for a single page view.
 */
using System.Collections.Generic;
using NorlaRa.Domain.Site.Models.Country;

namespace NorlaRa.Domain.Site.Models.Visa
{
    public class VisaPackageViewModel
    {
        public CountryDetailModel? CountryDetail { get; set; }
        public List<VisaPackageModel> VisaPackages { get; set; }
    }
}
