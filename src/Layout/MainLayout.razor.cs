/*
 * Renders the frame that wraps every routed page: a pill-styled nav bar with three links, then a
 * container holding the current page's content, which RouteView supplies as Body.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace IRBSpeedApp.Layout
{
    public class MainLayout : LayoutComponentBase
    {
        // ── PAGE LAYOUT ────────────────────────────────────────────────────────
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "nav");
            builder.AddAttribute(1, "class", "nav nav-pills bg-light p-2 mb-3");
            // These hrefs have no leading slash, so they resolve against the document's base URI.
            // NavLink adds its active class when the current address matches.
            AddNavLink(builder, 2, "speedtest", "Speed Test");
            AddNavLink(builder, 3, "weather", "Weather");
            AddNavLink(builder, 4, "data", "Runs");
            builder.CloseElement();

            builder.OpenElement(5, "main");
            builder.AddAttribute(6, "class", "container");
            builder.AddContent(7, Body);
            builder.CloseElement();
        }

        private static void AddNavLink(RenderTreeBuilder builder, int sequence, string href, string text)
        {
            // A region gives each link its own sequence numbers, so the inner 0–3 repeat safely.
            builder.OpenRegion(sequence);
            builder.OpenComponent<NavLink>(0);
            builder.AddAttribute(1, "class", "nav-link");
            builder.AddAttribute(2, "href", href);
            // The fragment captures text, so each link's label is fixed when the layout renders.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(link => link.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
