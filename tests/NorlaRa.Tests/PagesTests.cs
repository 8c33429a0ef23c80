using Microsoft.AspNetCore.Mvc.Testing;
using System.Threading.Tasks;
using Xunit;

namespace NorlaRa.Tests
{
    public class PagesTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly WebApplicationFactory<Program> _factory;

        public PagesTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task HomeAndInformationalPagesRenderInTheLayout()
        {
            var client = _factory.CreateClient();
            foreach (var (path, title) in new[] { ("/", "Welcome to NorlaRa"), ("/aboutus", "About us"), ("/faqs", "FAQs"), ("/cookies", "Cookies"), ("/home/privacy", "Privacy") })
            {
                var html = await client.GetStringAsync(path);
                Assert.Contains($"<h1>{title}</h1>", html);
                Assert.Contains("href=\"/termsandconditions\"", html);
            }
        }
    }
}
