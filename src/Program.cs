/*
 * Starts the WebAssembly host with App mounted on the element whose id is app.
 */
using IRBSpeedApp;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
await builder.Build().RunAsync();
