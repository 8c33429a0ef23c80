/*
 * Gives each static information page its own controller whose Index renders one named view, so
 * each page gets its own URL segment while showing a fixed template with no model or data.
 */
using Microsoft.AspNetCore.Mvc;

namespace NorlaRa.Controllers
{
    /// <summary>
    /// The view name is needed because Index would otherwise look for a view called Index. The name
    /// is looked up under this controller's view folder and then among the shared views.
    /// </summary>
    public class AboutUsController : Controller
    {
        public IActionResult Index()
        {
            return View("AboutUs");
        }
    }
    public class PrivacyPolicyController : Controller
    {
        public IActionResult Index()
        {
            return View("PrivacyPolicy");
        }
    }
    public class TermsAndConditionsController : Controller
    {
        public IActionResult Index()
        {
            return View("TermsAndConditions");
        }
    }
    public class FAQsController : Controller
    {
        public IActionResult Index()
        {
            return View("FAQs");
        }
    }
    public class CancellationController : Controller
    {
        public IActionResult Index()
        {
            return View("Cancellation");
        }
    }
    public class CookiesController : Controller
    {
        public IActionResult Index()
        {
            return View("Cookies");
        }
    }
    public class WhyChooseUsController : Controller
    {
        public IActionResult Index()
        {
            return View("WhyChooseUs");
        }
    }
}
