/*
 * Drives the speed test page through a whole run: it fills the setup fields, starts a run, feeds
 * readings by calling the page's report methods directly, stops, and checks the record appended to
 * stored runs. Other tests pin down rounding, peak keeping, GPS signal bars and stopping on
 * dispose.
 */
using System.Text.Json;
using IRBSpeedApp.Models;
using IRBSpeedApp.Pages;
using Microsoft.AspNetCore.Components;

namespace IRBSpeedApp.Tests
{
    public class SpeedTestTests : BunitContext
    {
        /// <summary>
        /// Loose mode lets the tracking scripts the page calls succeed without setups. Only the
        /// localStorage read is configured, and only where its data matters.
        /// </summary>
        public SpeedTestTests() => JSInterop.Mode = JSRuntimeMode.Loose;

        [Fact]
        public async Task WholeRunIsAppendedToStoredRunsAndOpensRunsPage()
        {
            JSInterop.Setup<string?>("localStorage.getItem", "runs")
                .SetResult(JsonSerializer.Serialize(new[] { new RunRecord { Driver = "Earlier" } }));
            var page = Render<SpeedTest>();
            var setup = new[] { "Kim", "Lee", "M7", "IRB-12", "P2", "2" };
            // Text inputs are filled by position: driver, crew, motor, boat rego, prop and transom
            // spacers. The two selects then take pin and brass spacer.
            for (var field = 0; field < setup.Length; field++)
                page.FindAll("input")[field].Change(setup[field]);
            page.FindAll("select")[0].Change("4");
            page.FindAll("select")[1].Change("Small");

            page.Find("button").Click();
            JSInterop.VerifyInvoke("registerDotNetHelper");
            JSInterop.VerifyInvoke("startTracking");
            JSInterop.VerifyInvoke("enableMotion");
            await page.InvokeAsync(() => page.Instance.ReportGps(36));
            await page.InvokeAsync(() => page.Instance.ReportGps(45));
            await page.InvokeAsync(() => page.Instance.ReportGpsAccuracy(15));
            // One acceleration reading of 5 ends up saved as a max of 0.5, so the stored peak is
            // not the raw value.
            await page.InvokeAsync(() => page.Instance.ReportAccel(5));
            Assert.Contains("Top Speed:     <strong>45</strong>", page.Markup);
            Assert.Equal(4, page.FindAll("span").Count(bar => bar.TextContent == "📶"));

            page.Find("button").Click();

            JSInterop.VerifyInvoke("stopTracking");
            var saved = JSInterop.VerifyInvoke("localStorage.setItem").Arguments;
            Assert.Equal("runs", saved[0]);
            var runs = JsonSerializer.Deserialize<List<RunRecord>>((string)saved[1]!)!;
            Assert.Equal("Earlier", runs[0].Driver);
            var run = runs[1];
            Assert.Equal(("Kim", "Lee", "M7", "IRB-12", "P2", "2"), (run.Driver, run.Crew, run.MotorNo, run.BoatRego, run.PropNo, run.TransomSpacers));
            Assert.Equal((4, "Small", 45.0, 0.5), (run.PinNumber, run.BrassSpacer, run.TopSpeed, run.MaxAccel));
            // Stopping must also navigate to the runs page.
            Assert.Equal("http://localhost/data", Services.GetRequiredService<NavigationManager>().Uri);
        }

        [Fact]
        public async Task LeavingWhileRunningStopsTracking()
        {
            Render<SpeedTest>().Find("button").Click();
            // Disposing the page while a run is active must still call stopTracking.
            await DisposeComponentsAsync();
            JSInterop.VerifyInvoke("stopTracking");
        }

        [Fact]
        public async Task SpeedIsRoundedAndTopSpeedKeepsThePeak()
        {
            var page = Render<SpeedTest>();
            // 42.46 shows as 42.5 and 30.04 as 30, so speeds round to one decimal. The later,
            // lower reading replaces current speed but not top speed.
            await page.InvokeAsync(() => page.Instance.ReportGps(42.46));
            await page.InvokeAsync(() => page.Instance.ReportGps(30.04));
            Assert.Contains("Current Speed: <strong>30</strong>", page.Markup);
            Assert.Contains("Top Speed:     <strong>42.5</strong>", page.Markup);
        }

        [Fact]
        public async Task AccelerationPeakIsTakenOnTheSmoothedValue()
        {
            var page = Render<SpeedTest>();
            foreach (var reading in new[] { 5.0, 5.0, 5.0, 0.0 })
                await page.InvokeAsync(() => page.Instance.ReportAccel(reading));
            Assert.Contains("Max Accel:     <strong>1.4</strong>", page.Markup);
        }

        /// <summary>
        /// Accuracy of 10 gives five bars, 45 gives one, and just over 50 gives none, so worse
        /// accuracy means fewer bars.
        /// </summary>
        [Theory]
        [InlineData(10, 5)]
        [InlineData(45, 1)]
        [InlineData(50.1, 0)]
        public async Task GpsBarsFollowAccuracy(double accuracy, int bars)
        {
            var page = Render<SpeedTest>();
            await page.InvokeAsync(() => page.Instance.ReportGpsAccuracy(accuracy));
            Assert.Equal(bars, page.FindAll("span").Count(bar => bar.TextContent == "📶"));
        }
    }
}
