/*
 * Checks that each address renders the expected page heading inside MainLayout, with the three nav
 * links present in order.
 */
using Microsoft.AspNetCore.Components;

namespace IRBSpeedApp.Tests
{
    public class AppTests : BunitContext
    {
        [Theory]
        [InlineData("/", "Speed Test")]
        [InlineData("/speedtest", "Speed Test")]
        [InlineData("/weather", "Weather Conditions")]
        [InlineData("/data", "Runs")]
        public void RootComponentRendersEachPageInTheLayout(string address, string heading)
        {
            // Loose mode answers unconfigured JS calls, such as the runs page's localStorage read,
            // with default values instead of throwing.
            JSInterop.Mode = JSRuntimeMode.Loose;
            Services.GetRequiredService<NavigationManager>().NavigateTo(address);

            var app = Render<App>();

            Assert.Equal(heading, app.Find("main h3").TextContent);
            var links = app.FindAll("nav a").Select(a => (a.GetAttribute("href")!, a.TextContent));
            Assert.Equal(new[] { ("speedtest", "Speed Test"), ("weather", "Weather"), ("data", "Runs") }, links);
        }
    }
}
