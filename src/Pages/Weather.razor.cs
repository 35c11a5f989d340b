/*
 * Serves a Blazor page at /weather whose markup is built by hand in BuildRenderTree, where it
 * collects beach conditions and gives a go or no-go verdict for speed testing. The fetch button
 * calls the JavaScript function fetchWeatherByBeach and then reads the "weather" localStorage item
 * as JSON, which fills the location, wind and temperature fields. The same load also runs once
 * after the first render. Chop, type of day and wave height are set only through the form. Every
 * input writes straight back into the private fields, and Evaluate reads those fields to set the
 * recommendation shown in the alert.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Linq.Expressions;
using System.Text.Json;
using static System.Math;

namespace IRBSpeedApp.Pages
{
    [Route("/weather")]
    public class Weather : ComponentBase
    {
        /// <summary>
        /// Used both for the beach fetch call and for reading localStorage.
        /// </summary>
        [Inject] private IJSRuntime JS { get; set; } = default!;

        private string beachName = "";
        /// <summary>
        /// A latitude of 0 means no location is loaded, so the status line stays hidden.
        /// </summary>
        private double latitude = 0;
        private double longitude = 0;

        private double windSpeed = 0;
        private windDir windDirection = windDir.N;

        /// <summary>
        /// The declaration order matters because the stored bearing is converted by index, where
        /// each step is 45 degrees clockwise from N at 0 to NW at 7.
        /// </summary>
        private enum windDir
        {
            N,
            NE,
            E,
            SE,
            S,
            SW,
            W,
            NW
        }
        private enum Chop
        {
            None,
            Slight,
            Moderate,
            Severe
        }
        private enum DayType
        {
            Sunny,
            Overcast,
            Rainy,
            Foggy
        }
        private Chop chop = Chop.None;
        private DayType dayType = DayType.Sunny;
        private double airTemp = 0;
        private double waterTemp = 0;
        private double waveHeight = 0;
        /// <summary>
        /// Stays empty until Evaluate runs, so the alert renders with no text until then.
        /// </summary>
        private string recommendation = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3 class=\"mb-4\">Weather Conditions</h3>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row g-3");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-12");
            builder.AddMarkupContent(5, "<label class=\"form-label\">Beach / Location</label>");
            builder.OpenComponent<InputText>(6);
            builder.AddAttribute(7, "class", "form-control");
            builder.AddAttribute(8, "placeholder", "e.g. Ocean Grove Beach Victoria");
            builder.AddAttribute(9, "Value", beachName);
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { beachName = value; }));
            // The input reads this expression to learn which field it is bound to, while
            // ValueChanged above does the actual writing into beachName.
            builder.AddAttribute(11, "ValueExpression", (Expression<Func<string>>)(() => beachName));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col-12");
            builder.OpenElement(14, "button");
            builder.AddAttribute(15, "class", "btn btn-info");
            // The label also shows beachName, which updates when the text box commits its value on
            // change rather than on every keystroke.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FetchByBeach));
            builder.AddContent(17, "Fetch Weather for ");
            builder.AddContent(18, beachName);
            builder.CloseElement();
            builder.CloseElement();

            // Shown only after a load has set a nonzero latitude and a beach name is present.
            if (!string.IsNullOrEmpty(beachName) && latitude != 0)
            {
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "col-12");
                builder.OpenElement(21, "small");
                builder.AddAttribute(22, "class", "text-muted");
                builder.AddContent(23, "Showing data for: ");
                builder.AddContent(24, beachName);
                builder.AddContent(25, " (lat: ");
                builder.AddContent(26, latitude);
                builder.AddContent(27, ", lng: ");
                builder.AddContent(28, longitude);
                builder.AddContent(29, ")");
                builder.CloseElement();
                builder.CloseElement();
            }

            // Each helper call takes one outer sequence number and wraps its own markup in a
            // region, so the inner sequence numbers 0 to 11 used in every call don't clash.
            AddNumberField(builder, 30, "Wind Speed (km/h)", windSpeed, value => windSpeed = value, () => windSpeed);
            AddSelectField(builder, 31, "Wind Direction", windDirection, value => windDirection = value, () => windDirection);
            AddSelectField(builder, 32, "Chop", chop, value => chop = value, () => chop);
            AddSelectField(builder, 33, "Type of Day", dayType, value => dayType = value, () => dayType);
            AddNumberField(builder, 34, "Air Temp (°C)", airTemp, value => airTemp = value, () => airTemp);
            AddNumberField(builder, 35, "Water Temp (°C)", waterTemp, value => waterTemp = value, () => waterTemp);
            AddNumberField(builder, 36, "Wave Height (ft)", waveHeight, value => waveHeight = value, () => waveHeight);

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "col-12");
            builder.OpenElement(39, "button");
            builder.AddAttribute(40, "class", "btn btn-primary");
            builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Evaluate));
            builder.AddContent(42, "Evaluate");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "col-12");
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "alert alert-info");
            builder.AddContent(47, recommendation);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void AddNumberField(RenderTreeBuilder builder, int sequence, string label, double value,
            Action<double> setter, Expression<Func<double>> expression)
        {
            // The region gives this field its own sequence space, which lets each numeric field
            // reuse the same numbers 0 to 7.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-6");
            builder.AddMarkupContent(2, $"<label class=\"form-label\">{label}</label>");
            builder.OpenComponent<InputNumber<double>>(3);
            builder.AddAttribute(4, "class", "form-control");
            builder.AddAttribute(5, "Value", value);
            // Because the callback's receiver is this component, the page re-renders after the
            // setter stores the new value.
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create(this, setter));
            builder.AddAttribute(7, "ValueExpression", expression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void AddSelectField<TEnum>(RenderTreeBuilder builder, int sequence, string label, TEnum value,
            Action<TEnum> setter, Expression<Func<TEnum>> expression) where TEnum : struct, Enum
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-6");
            builder.AddMarkupContent(2, $"<label class=\"form-label\">{label}</label>");
            builder.OpenComponent<InputSelect<TEnum>>(3);
            builder.AddAttribute(4, "class", "form-select");
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create(this, setter));
            builder.AddAttribute(7, "ValueExpression", expression);
            // Renders one option per enum member in declaration order, using the member's name as
            // both its value and its text, and the select parses the chosen name back into TEnum.
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(options =>
            {
                foreach (var item in Enum.GetValues<TEnum>())
                {
                    options.OpenElement(9, "option");
                    options.AddAttribute(10, "value", item);
                    options.AddContent(11, item);
                    options.CloseElement();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private async Task FetchByBeach()
        {
            // A blank name skips both the JavaScript call and the reload.
            if (string.IsNullOrWhiteSpace(beachName)) return;
            await JS.InvokeVoidAsync("fetchWeatherByBeach", beachName);
            // Runs only after the awaited JavaScript call returns, so it reads whatever that call
            // left in storage.
            await LoadWeatherFromStorage();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Loading here rather than during initialisation means the JavaScript runtime is ready
            // when the calls are made.
            if (firstRender)
                await LoadWeatherFromStorage();
        }

        private async Task LoadWeatherFromStorage()
        {
            try
            {
                var json = await JS.InvokeAsync<string>("localStorage.getItem", "weather");
                // A missing key comes back as null, so the page keeps its current values.
                if (string.IsNullOrWhiteSpace(json)) return;

                using var doc = JsonDocument.Parse(json);
                var root = doc.RootElement;
                // A null name keeps the current one. A missing property throws into the catch
                // below, but any fields already assigned before that point keep their new values.
                beachName = root.GetProperty("beach").GetString() ?? beachName;
                latitude = root.GetProperty("lat").GetDouble();
                longitude = root.GetProperty("lng").GetDouble();
                windSpeed = root.GetProperty("windSpeed").GetDouble();
                airTemp = root.GetProperty("airTemp").GetDouble();
                waterTemp = root.GetProperty("waterTemp").GetDouble();
                var deg = root.GetProperty("windDir").GetDouble();
                // Each direction covers a 45-degree sector. For example, 100 / 45 ≈ 2.22 rounds to
                // 2, giving E. A bearing of 350 gives 7.78, which rounds to 8 and wraps by % 8 to
                // 0, giving N. A bearing of -30 gives -1, which the clamp turns into N. Round uses
                // banker's rounding, so 67.5 (1.5) becomes E while 22.5 (0.5) becomes N.
                windDirection = (windDir)Clamp((int)Round(deg / 45.0) % 8, 0, 7);

                // Needed because finishing OnAfterRenderAsync does not trigger a render by itself,
                // so without this call the loaded values would not appear until the next event.
                StateHasChanged();
            }
            catch
            {
                // No saved weather data — that's fine
            }
        }

        private void Evaluate()
        {
            // All four limits must hold, and the temperatures play no part. For example, wind 20,
            // wave 3.5, Slight chop and Overcast gives the ideal verdict, while wind 20.1 or Rainy
            // gives the unsuitable one.
            if (windSpeed <= 20 && waveHeight <= 3.5 &&
                (chop == Chop.None || chop == Chop.Slight) &&
                (dayType == DayType.Sunny || dayType == DayType.Overcast))
                recommendation = "Ideal conditions for speed testing";
            else
                recommendation = "Not suitable for speed testing right now";
        }
    }
}
