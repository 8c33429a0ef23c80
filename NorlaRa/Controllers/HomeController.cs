/*
 * Renders the home and privacy pages and the error page.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorlaRa.Models;
using NorlaRa.WebUtility.Controllers;
using System.Diagnostics;

namespace NorlaRa.Controllers
{
    public class HomeController : BaseController<HomeController>
    {
        private readonly ILogger<HomeController> _logger;

        public HomeController(ILogger<HomeController> logger)
        {
            _logger = logger;
        }

        public IActionResult Index()
        {
            return View();
        }

        public IActionResult Privacy()
        {
            return View();
        }

        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            // The error page shows the current Activity's ID, or the request's trace identifier
            // when no Activity is running, so a report can be matched to logs. The ResponseCache
            // settings keep the page from being stored by any cache.
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }
    }
}
