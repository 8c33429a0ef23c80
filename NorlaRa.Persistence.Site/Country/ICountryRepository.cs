/*
 * Contract for country lookups: two select lists for destinations and for countries of residence,
 * plus the full list of published countries.
 */
using NorlaRa.Domain.Models.Common;
using NorlaRa.Domain.Site.Models.Country;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorlaRa.Persistence.Site.Country
{
    public interface ICountryRepository
    {
        Task<List<CountrySelectModel>> GetDestinations();

        Task<List<CountrySelectModel>> GetLiving();

        Task<List<CountryModel>> GetActiveCountries();
    }
}
