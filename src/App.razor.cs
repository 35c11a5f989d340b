/*
 * Sets up routing for the app. Router finds pages by their [Route] attributes in this assembly and
 * renders the matched one through RouteView, wrapped in MainLayout.
 */
using IRBSpeedApp.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace IRBSpeedApp
{
    public class App : ComponentBase
    {
        // ── ROUTER OVER THIS ASSEMBLY'S [Route] PAGES ──────────────────────────
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Router>(0);
            builder.AddAttribute(1, "AppAssembly", typeof(App).Assembly);
            // The Found fragment writes to its own builder, so its sequence numbers 3–5 only need
            // to stay stable within that fragment.
            builder.AddAttribute(2, "Found", (RenderFragment<RouteData>)(routeData => page =>
            {
                page.OpenComponent<RouteView>(3);
                page.AddAttribute(4, "RouteData", routeData);
                page.AddAttribute(5, "DefaultLayout", typeof(MainLayout));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
