/*
 * Feeds stored runs to the runs page through a mocked localStorage read and checks the rendered
 * table. It also checks the empty-state message when nothing is stored.
 */
using System.Text.Json;
using IRBSpeedApp.Models;
using IRBSpeedApp.Pages;

namespace IRBSpeedApp.Tests
{
    public class DataTests : BunitContext
    {
        [Fact]
        public void ListsEveryStoredRunWithAllItsFields()
        {
            var stored = new[]
            {
                new RunRecord { Driver = "Kim", Crew = "Lee", MotorNo = "M7", BoatRego = "IRB-12", PropNo = "P2", PinNumber = 4,
                                BrassSpacer = "Small", TransomSpacers = "2", TopSpeed = 45, MaxAccel = 1.4, Notes = "calm" },
                new RunRecord { Driver = "Sam", TopSpeed = 38.5 },
            };
            JSInterop.Setup<string?>("localStorage.getItem", "runs").SetResult(JsonSerializer.Serialize(stored));

            // Skip(1) drops the time cell, whose text depends on the machine's time zone and
            // culture.
            var rows = Render<Data>().FindAll("tbody tr")
                .Select(row => row.QuerySelectorAll("td").Skip(1).Select(cell => cell.TextContent)).ToList();

            Assert.Equal(new[] { "Kim", "Lee", "M7", "IRB-12", "P2", "4", "Small", "2", "45", "1.4", "calm" }, rows[0]);
            // A record with only two fields set still shows pin 1 and acceleration 0, so these
            // expectations rely on RunRecord's defaults.
            Assert.Equal(new[] { "Sam", "", "", "", "", "1", "", "", "38.5", "0", "" }, rows[1]);
        }

        [Fact]
        public void SaysThereAreNoRunsWhenNoneAreStored()
        {
            JSInterop.Setup<string?>("localStorage.getItem", "runs").SetResult(null);
            var page = Render<Data>();
            Assert.Contains("No runs yet.", page.Markup);
            Assert.Empty(page.FindAll("table"));
        }
    }
}
