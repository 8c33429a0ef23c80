/*
 * Provides country lists (destinations, places of residence and active countries) by forwarding
 * each call unchanged to an injected country repository and returning that repository's task as
 * is.
 */
using NorlaRa.Domain.Models.Common;
using NorlaRa.Domain.Site.Models.Country;
using NorlaRa.Persistence.Site.Country;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorlaRa.Infrastructure.Site.Country
{
    public interface ICountryService
    {
        Task<List<CountrySelectModel>> GetDestinations();

        Task<List<CountrySelectModel>> GetLiving();

        Task<List<CountryModel>> GetActiveCountries();
    }

    public class CountryService : ICountryService
    {
        /// <summary>
        /// Set once in the constructor, so every method reads from this single repository instance.
        /// </summary>
        private readonly ICountryRepository _countryRepository;

        public CountryService(ICountryRepository countryRepository)
        {
            _countryRepository = countryRepository;
        }

        /// <summary>
        /// Not async: the repository's task is returned directly, so an exception thrown
        /// synchronously by the repository call reaches the caller here rather than when the task
        /// is awaited.
        /// </summary>
        public Task<List<CountrySelectModel>> GetDestinations()
        {
            return _countryRepository.GetDestinations();
        }

        public Task<List<CountrySelectModel>> GetLiving()
        {
            return _countryRepository.GetLiving();
        }

        public Task<List<CountryModel>> GetActiveCountries()
        {
            return _countryRepository.GetActiveCountries();
        }
    }
}
