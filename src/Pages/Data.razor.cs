/*
 * Shows every run saved in browser localStorage, one table row per run. OnInitializedAsync reads
 * the JSON array stored under the key "runs" through JS interop and fills the runs list.
 * BuildRenderTree then renders a heading, followed by either a no-runs message or a twelve-column
 * table. The table's header order matches the order of each row's cells.
 */
using IRBSpeedApp.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Text.Json;

namespace IRBSpeedApp.Pages
{
    [Route("/data")]
    public class Data : ComponentBase
    {
        // ── INJECTED SERVICES ───────────────────────────────────────────────────
        [Inject] private IJSRuntime JS { get; set; } = default!;

        // ── STORED RUNS (null until localStorage has been read) ────────────────
        private List<RunRecord>? runs;

        // ── LOAD RUNS FROM LOCALSTORAGE ("runs") ───────────────────────────────
        protected override async Task OnInitializedAsync()
        {
            // getItem returns null when the key has never been set, and that arrives here as a
            // null string.
            var raw = await JS.InvokeAsync<string?>("localStorage.getItem", "runs");
            runs = string.IsNullOrWhiteSpace(raw)
                   ? new List<RunRecord>()
                   : JsonSerializer.Deserialize<List<RunRecord>>(raw)!;
        }

        // ── PAGE LAYOUT ────────────────────────────────────────────────────────
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3 class=\"mb-4\">Runs</h3>");
            // The first render can happen while the awaited read is still pending, so only the
            // heading shows until runs is assigned.
            if (runs == null) return;
            if (runs.Count == 0)
            {
                builder.AddMarkupContent(1, "<p>No runs yet.</p>");
                return;
            }

            builder.OpenElement(2, "table");
            builder.AddAttribute(3, "class", "table table-striped table-sm");
            builder.AddMarkupContent(4, "<thead><tr><th>Time</th><th>Driver</th><th>Crew</th><th>Motor #</th>"
                + "<th>Boat Rego</th><th>Prop #</th><th>Pin</th><th>Brass Spacer</th><th>Transom spacers</th>"
                + "<th>Top Speed (km/h)</th><th>Max Accel (m/s²)</th><th>Notes</th></tr></thead>");
            builder.OpenElement(5, "tbody");
            foreach (var run in runs)
            {
                builder.OpenElement(6, "tr");
                // Every cell reuses sequences 7–8, told apart by their order inside the loop.
                foreach (var cell in new object[] { run.Timestamp.ToLocalTime().ToString("g"), run.Driver, run.Crew,
                    run.MotorNo, run.BoatRego, run.PropNo, run.PinNumber, run.BrassSpacer, run.TransomSpacers,
                    run.TopSpeed, run.MaxAccel, run.Notes })
                {
                    // Cells follow the header order. The timestamp is converted to local time and
                    // shown in the current culture's short date and time pattern, and a null value
                    // renders as an empty cell.
                    builder.OpenElement(7, "td");
                    builder.AddContent(8, cell);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
