/*
 * Loads the home page and the informational pages with one client, checking that each renders its
 * own h1 title and the shared terms link, then checks the error page's message.
 */
using System.Threading.Tasks;
using Xunit;

namespace NorlaRa.Tests
{
    [Collection("site")]
    public class PagesTests
    {
        private readonly SiteFixture _site;

        public PagesTests(SiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task HomeAndInformationalPagesRenderInTheLayout()
        {
            var client = _site.Browser();
            foreach (var (path, title) in new[] { ("/", "Welcome to NorlaRa"), ("/aboutus", "About us"), ("/faqs", "FAQs"), ("/cookies", "Cookies"), ("/home/privacy", "Privacy") })
            {
                var html = await client.GetStringAsync(path);
                Assert.Contains($"<h1>{title}</h1>", html);
                // The terms link comes from the shared layout, so finding it shows that the page
                // rendered inside it.
                Assert.Contains("href=\"/termsandconditions\"", html);
            }
            Assert.Contains("An error occurred while processing your request.", await client.GetStringAsync("/home/error"));
        }
    }
}
