/*
 * Renders a form for boat setup details, shows live speed, acceleration and GPS signal readings,
 * and records one test run per start/stop cycle. A button click runs ToggleTest. On start,
 * ToggleTest zeroes the readings and hands JavaScript a .NET object reference, through which
 * ReportGps, ReportAccel and ReportGpsAccuracy are called. Each of those methods updates the
 * shared reading fields and requests a re-render. On stop, ToggleTest halts tracking, appends the
 * setup values and peak readings to a JSON list kept in localStorage under "runs", and navigates
 * to the data page. DisposeAsync stops tracking if the component is disposed while a test is
 * running.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Text.Json;

namespace IRBSpeedApp.Pages
{
    [Route("/")]
    [Route("/speedtest")]
    public class SpeedTest : ComponentBase, IAsyncDisposable
    {
        // ── INJECTED SERVICES ───────────────────────────────────────────────────
        [Inject] private NavigationManager Nav { get; set; } = default!;
        [Inject] private IJSRuntime JS { get; set; } = default!;

        // ── MODEL VALUES TO BIND TO INPUTS & SELECTS ───────────────────────────
        private string driver = "";
        private string crew = "";
        private string motorNo = "";
        private string boatRego = "";
        private string propNo = "";
        /// <summary>
        /// Starts at 3, which is one of the values 1 to 5 that the pin select offers.
        /// </summary>
        private int pinNumber = 3;
        /// <summary>
        /// Starts as "None", which matches the first option value in the brass spacer select.
        /// </summary>
        private string brassSpacer = "None";
        private string transomSpacers = "";

        // ── LIVE SENSOR VALUES ─────────────────────────────────────────────────
        private double currentSpeed;
        /// <summary>
        /// Highest rounded speed reported since the last start, which resets it to zero.
        /// </summary>
        private double topSpeed;
        /// <summary>
        /// Highest smoothed acceleration, rounded to one decimal, reported since the last start.
        /// </summary>
        private double maxAccel;
        /// <summary>
        /// Running exponential average of the raw accel values. It restarts from zero on each
        /// start, so the first readings are pulled toward zero.
        /// </summary>
        private double smoothedAccel;
        private const double accelAlpha = 0.1;  // smoothing factor for filtering noisy accel
        private int gpsStrength;               // 0–5 bars

        // ── TEST STATE ─────────────────────────────────────────────────────────
        private bool running;
        private bool toggling;
        private string saveMessage = "";
        /// <summary>
        /// Created on each start and passed to JavaScript so it can call the JSInvokable methods.
        /// It is disposed on stop and in DisposeAsync.
        /// </summary>
        private DotNetObjectReference<SpeedTest>? dotRef;

        // ── PAGE LAYOUT ────────────────────────────────────────────────────────
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals tied to source position, so the renderer can
            // match frames between renders. Numbers inside loops repeat on each iteration.
            builder.AddMarkupContent(0, "<h3 class=\"mb-4\">Speed Test</h3>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row g-3");

            // boat setup inputs
            AddTextField(builder, 3, "Driver", driver, value => driver = value, () => driver);
            AddTextField(builder, 4, "Crew", crew, value => crew = value, () => crew);
            AddTextField(builder, 5, "Motor #", motorNo, value => motorNo = value, () => motorNo);
            AddTextField(builder, 6, "Boat Rego", boatRego, value => boatRego = value, () => boatRego);
            AddTextField(builder, 7, "Prop #", propNo, value => propNo = value, () => propNo);
            AddTextField(builder, 8, "Transom spacers", transomSpacers, value => transomSpacers = value, () => transomSpacers);

            // pin number select (1–5)
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-6");
            builder.AddMarkupContent(12, "<label class=\"form-label\">Pin number</label>");
            builder.OpenComponent<InputSelect<int>>(13);
            builder.AddAttribute(14, "class", "form-select");
            builder.AddAttribute(15, "Value", pinNumber);
            // The callback is created with this component as receiver, so writing the field is
            // followed by a re-render.
            builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<int>(this, value => pinNumber = value));
            // InputSelect needs ValueExpression to identify the bound field, the same value that
            // @bind-Value would generate.
            builder.AddAttribute(17, "ValueExpression", (Expression<Func<int>>)(() => pinNumber));
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(options =>
            {
                // Every option reuses sequences 19 to 21. The five options share one structure, so
                // they are matched by position across renders.
                for (int pin = 1; pin <= 5; pin++)
                {
                    options.OpenElement(19, "option");
                    options.AddAttribute(20, "value", pin);
                    options.AddContent(21, pin);
                    options.CloseElement();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // brass spacer select
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-6");
            builder.AddMarkupContent(24, "<label class=\"form-label\">Brass Spacer</label>");
            builder.OpenComponent<InputSelect<string>>(25);
            builder.AddAttribute(26, "class", "form-select");
            builder.AddAttribute(27, "Value", brassSpacer);
            builder.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => brassSpacer = value));
            builder.AddAttribute(29, "ValueExpression", (Expression<Func<string>>)(() => brassSpacer));
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(options =>
            {
                options.AddMarkupContent(31, "<option value=\"None\">None</option>");
                options.AddMarkupContent(32, "<option value=\"Small\">Small</option>");
                options.AddMarkupContent(33, "<option value=\"Large\">Large</option>");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // live readings
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "col-12");
            builder.OpenElement(36, "p");
            builder.AddContent(37, "Current Speed: ");
            builder.OpenElement(38, "strong");
            builder.AddContent(39, currentSpeed);
            builder.CloseElement();
            builder.AddContent(40, " km/h");
            builder.CloseElement();
            builder.OpenElement(41, "p");
            builder.AddContent(42, "Top Speed:     ");
            builder.OpenElement(43, "strong");
            builder.AddContent(44, topSpeed);
            builder.CloseElement();
            builder.AddContent(45, " km/h");
            builder.CloseElement();
            builder.OpenElement(46, "p");
            builder.AddContent(47, "Max Accel:     ");
            builder.OpenElement(48, "strong");
            builder.AddContent(49, maxAccel);
            builder.CloseElement();
            builder.AddMarkupContent(50, " m/s²");
            builder.CloseElement();
            builder.CloseElement();

            // GPS signal bars
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "col-12");
            builder.AddMarkupContent(53, "<label class=\"form-label\">GPS Signal Strength</label>");
            builder.OpenElement(54, "div");
            // Draws five slots, filling those whose index is below gpsStrength. For example, a
            // strength of 3 gives three signal icons followed by two empty squares.
            for (int bar = 0; bar < 5; bar++)
            {
                builder.OpenElement(55, "span");
                builder.AddAttribute(56, "style", "font-size:1.5rem; margin-right:4px;");
                builder.AddContent(57, bar < gpsStrength ? "📶" : "▫\uFE0F");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // start / stop button
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "col-12");
            builder.OpenElement(60, "button");
            // The button colour and label follow running, which ToggleTest flips once its awaits
            // have finished.
            builder.AddAttribute(61, "class", "btn btn-" + (running ? "danger" : "success"));
            builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleTest));
            builder.AddContent(63, running ? "Stop Test" : "Start Test");
            builder.CloseElement();
            builder.CloseElement();

            // The alert appears only after a stop has set saveMessage, and each toggle clears it
            // first.
            if (!string.IsNullOrEmpty(saveMessage))
            {
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "col-12");
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "alert alert-info");
                builder.AddContent(68, saveMessage);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string value,
                                  Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-6");
            builder.AddMarkupContent(2, $"<label class=\"form-label\">{label}</label>");
            builder.OpenComponent<InputText>(3);
            builder.AddAttribute(4, "class", "form-control");
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        // ── TOGGLE START/STOP TEST & AUTO‐SAVE ON STOP ────────────────────────
        private async Task ToggleTest()
        {
            // A press that lands while the previous one is still awaiting is ignored, so a test
            // is never started or saved twice.
            if (toggling) return;
            toggling = true;
            // Clearing the message hides the alert left by the previous stop.
            saveMessage = "";
            if (!running)
            {
                // reset values
                currentSpeed = topSpeed = maxAccel = 0;
                // Zeroing smoothedAccel restarts the filter, so a new run does not inherit the
                // last run's average.
                smoothedAccel = 0;
                gpsStrength = 0;

                // create .NET reference and register with JS
                dotRef = DotNetObjectReference.Create(this);
                // The reference must exist before this call and startTracking, since both pass it
                // to JavaScript.
                await JS.InvokeVoidAsync("registerDotNetHelper", dotRef);

                // start GPS + accel watchers
                await JS.InvokeVoidAsync("startTracking", dotRef);
                await JS.InvokeVoidAsync("enableMotion");
            }
            else
            {
                // stop watchers
                await JS.InvokeVoidAsync("stopTracking");
                // After disposal, calls made through the old reference no longer reach this
                // instance.
                dotRef?.Dispose();

                saveMessage = "Test stopped.";

                // --- automatically save the run ---
                await SaveRunAsync();

                // navigate to data page
                Nav.NavigateTo("/data", forceLoad: false, replace: false);
            }

            // The flip happens only after every await has completed, so while the JavaScript calls
            // are pending the button keeps its old label.
            running = !running;
            toggling = false;
        }

        // Leaving the page while a test runs stops the watchers and releases the reference.
        public async ValueTask DisposeAsync()
        {
            // Watchers are only active while a test is running, so they need stopping only in that
            // case.
            if (running) await JS.InvokeVoidAsync("stopTracking");
            dotRef?.Dispose();
        }

        // ── SAVE RUN TO LOCALSTORAGE ("runs") ───────────────────────────────────
        private async Task SaveRunAsync()
        {
            // build the record
            var record = new IRBSpeedApp.Models.RunRecord
            {
                Timestamp = DateTime.UtcNow,
                Driver = driver,
                Crew = crew,
                MotorNo = motorNo,
                BoatRego = boatRego,
                PropNo = propNo,
                PinNumber = pinNumber,
                BrassSpacer = brassSpacer,
                TransomSpacers = transomSpacers,
                TopSpeed = topSpeed,
                MaxAccel = maxAccel,
                Notes = ""
            };

            // fetch existing or start fresh
            var raw = await JS.InvokeAsync<string?>("localStorage.getItem", "runs");
            // A missing or blank value starts a new list. Otherwise the stored JSON array is read
            // back and the new record is appended, so two stored runs become three when it is
            // written back.
            var list = string.IsNullOrWhiteSpace(raw)
                       ? new List<IRBSpeedApp.Models.RunRecord>()
                       : JsonSerializer.Deserialize<List<IRBSpeedApp.Models.RunRecord>>(raw)!;

            list.Add(record);

            // write back
            await JS.InvokeVoidAsync("localStorage.setItem", "runs", JsonSerializer.Serialize(list));
        }

        // ── JSINVOKABLE: RECEIVE GPS & ACCELERATION FROM JS ─────────────────
        [JSInvokable]
        public void ReportGps(double gpsSpeed)
        {
            // Speed is rounded to one decimal before both display and the peak comparison, so
            // topSpeed always holds a rounded value. For example, 42.36 shows as 42.4 and lifts
            // topSpeed from 41.9 to 42.4.
            currentSpeed = Math.Round(gpsSpeed, 1);
            topSpeed = Math.Max(topSpeed, currentSpeed);
            // These methods are called from JavaScript rather than from a Blazor event handler, so
            // a re-render must be requested explicitly.
            StateHasChanged();
        }

        [JSInvokable]
        public void ReportAccel(double accel)
        {
            // smoothing filter
            smoothedAccel = accelAlpha * accel + (1 - accelAlpha) * smoothedAccel;
            // With alpha at 0.1, each reading moves the average a tenth of the way toward itself.
            // Starting from 0, a reading of 10 gives 1.0, and a second 10 gives 1.9. maxAccel
            // keeps the largest value seen after rounding to one decimal.
            maxAccel = Math.Max(maxAccel, Math.Round(smoothedAccel, 1));
            StateHasChanged();
        }

        [JSInvokable]
        public void ReportGpsAccuracy(double accuracy)
        {
            // Maps the reported accuracy to 0 to 5 bars in steps of 10, with each bound inclusive.
            // A value of 10 or less gives 5 bars, 25 gives 3, and anything above 50 gives none.
            if (accuracy <= 10) gpsStrength = 5;
            else if (accuracy <= 20) gpsStrength = 4;
            else if (accuracy <= 30) gpsStrength = 3;
            else if (accuracy <= 40) gpsStrength = 2;
            else if (accuracy <= 50) gpsStrength = 1;
            else gpsStrength = 0;
            StateHasChanged();
        }

        // ── STORED RUN RECORD ──────────────────────────────────────────────────
        private class RunRecord
        {
            public DateTime Timestamp { get; set; }
            public int PinNumber { get; set; }
            public double TopSpeed { get; set; }
            public double MaxAccel { get; set; }
            public string Driver { get; set; } = "";
            public string Crew { get; set; } = "";
            public string MotorNo { get; set; } = "";
            public string BoatRego { get; set; } = "";
            public string PropNo { get; set; } = "";
            public string BrassSpacer { get; set; } = "";
            public string TransomSpacers { get; set; } = "";
            public string Notes { get; set; } = "";
        }
    }
}
