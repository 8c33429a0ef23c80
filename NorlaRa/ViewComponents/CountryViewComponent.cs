/*
 * Builds the options for a country drop-down. InvokeAsync uses CountryViewType to choose one of
 * three ICountryService lists and turns each country into a SelectListItem. It passes the list to
 * the component's default view, with the form field name in ViewBag.Name.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using NorlaRa.Domain.Site.Enums;
using NorlaRa.Infrastructure.Site.Country;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NorlaRa.ViewComponents
{
    /// <summary>
    /// One country picker for the forms: destinations, countries to live in, or dial codes.
    /// </summary>
    public class CountryViewComponent : ViewComponent
    {
        private readonly ICountryService _countryService;

        public CountryViewComponent(ICountryService countryService)
        {
            _countryService = countryService;
        }

        public async Task<IViewComponentResult> InvokeAsync(CountryViewType viewType, string name, string selected = null)
        {
            List<SelectListItem> items;
            switch (viewType)
            {
                case CountryViewType.Destination:
                    // With no selected value, each destination's own PreSelectedDestination flag
                    // decides. A passed slug overrides every flag and marks only its match.
                    items = (await _countryService.GetDestinations()).Select(c => new SelectListItem(c.Name, c.DestinationSlug, selected == null ? c.PreSelectedDestination : selected == c.DestinationSlug)).ToList();
                    break;
                case CountryViewType.Living:
                    // There is no preset here: when selected is null, only a country whose slug is
                    // null would be marked.
                    items = (await _countryService.GetLiving()).Select(c => new SelectListItem(c.Name, c.CountrySlug, selected == c.CountrySlug)).ToList();
                    break;
                case CountryViewType.DialCodes:
                    // The value is the numeric dial code's ToString() text, so selected must be
                    // given in that same form. The label adds the text dial code in parentheses.
                    items = (await _countryService.GetActiveCountries()).Select(c => new SelectListItem($"{c.Name} ({c.DialCode})", c.NumericDialCode.ToString(), selected == c.NumericDialCode.ToString())).ToList();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(viewType));
            }
            ViewBag.Name = name;
            return View(items);
        }
    }
}
