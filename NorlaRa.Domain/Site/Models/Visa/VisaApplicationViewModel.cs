/*
 * Bundles an application's travellers with the package they apply for, for a single view.
 */
using System.Collections.Generic;

namespace NorlaRa.Domain.Site.Models.Visa
{
    public class VisaApplicationViewModel
    {
        public List<TouristModel> Tourists { get; set; }
        public VisaApplicationPackageModel VisaApplicationPackage { get; set; }
    }
}
