/*
 * Tests the weather page. Fetching passes the typed beach name to the page's script, then shows
 * the weather that ends up stored in localStorage. A blank name skips the call, and Evaluate turns
 * the wind speed into a verdict.
 */
using IRBSpeedApp.Pages;

namespace IRBSpeedApp.Tests
{
    public class WeatherTests : BunitContext
    {
        private const string Stored =
            "{\"beach\":\"Ocean Grove\",\"lat\":-38.2667,\"lng\":144.5167,\"windSpeed\":12.4,\"airTemp\":21.3,\"waterTemp\":17.8,\"windDir\":200}";

        public WeatherTests() => JSInterop.Mode = JSRuntimeMode.Loose;

        [Fact]
        public void FetchCallsTheScriptWithTheNameAndShowsTheStoredWeather()
        {
            // The first result answers the read at render time. Setting Stored afterwards makes
            // later reads of "weather" return it, so the page shows it after the click.
            var storage = JSInterop.Setup<string>("localStorage.getItem", "weather");
            storage.SetResult(null!);
            var page = Render<Weather>();
            page.Find("input").Change("Ocean Grove Beach Victoria");
            storage.SetResult(Stored);

            page.Find("button").Click();

            Assert.Equal("Ocean Grove Beach Victoria", JSInterop.VerifyInvoke("fetchWeatherByBeach").Arguments.Single());
            Assert.Contains("Showing data for: Ocean Grove (lat: -38.2667, lng: 144.5167)", page.Find("small").TextContent);
            var numbers = page.FindAll("input[type=number]").Select(input => input.GetAttribute("value"));
            Assert.Equal(new[] { "12.4", "21.3", "17.8", "0" }, numbers);
            // A wind direction of 200 in the stored JSON is expected to select S.
            Assert.Equal("S", page.FindAll("select")[0].GetAttribute("value"));
        }

        [Fact]
        public void BlankNameCallsNothing()
        {
            var page = Render<Weather>();
            page.Find("input").Change("  ");
            page.Find("button").Click();
            JSInterop.VerifyNotInvoke("fetchWeatherByBeach");
        }

        [Theory]
        [InlineData("20", "Ideal conditions for speed testing")]
        [InlineData("25", "Not suitable for speed testing right now")]
        public void EvaluateGivesTheVerdictForTheWind(string windSpeed, string verdict)
        {
            var page = Render<Weather>();
            // The first number input is wind speed; 20 should be judged ideal and 25 not suitable.
            page.Find("input[type=number]").Change(windSpeed);
            page.FindAll("button").Single(button => button.TextContent == "Evaluate").Click();
            Assert.Equal(verdict, page.Find(".alert").TextContent);
        }
    }
}
