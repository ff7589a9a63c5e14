/*
 * Builds the WebAssembly host, registers the HTTP client, sign-in services and API clients, adds
 * the core client and configuration essentials with ExampleModule, then bootstraps and runs.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using ZenlaNia.Core.AuthenticationModule.Shared;
using ZenlaNia.Core.Essentials.Client.Example;
using ZenlaNia.Core.Essentials.Client.Startup;
using ZenlaNia.Core.Essentials.Shared.Services;
using ZenlaNia.Core.Shared.Client.StateManagement;
using ZenlaNia.Core.Shared.Criteria;
using ZenlaNia.Core.UserAuthenticationModule.Shared;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");

// Relative API paths reach the server that serves the app.
builder.Services.AddScoped(_ => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddScoped<IAuthState, AuthState>();
builder.Services.AddScoped<TraderAuthenticationProvider>();
// Both registrations forward to one scoped instance, so a login through
// ITraderAuthenticationProvider updates the state Blazor reads.
builder.Services.AddScoped<AuthenticationStateProvider>(s => s.GetRequiredService<TraderAuthenticationProvider>());
builder.Services.AddScoped<ITraderAuthenticationProvider>(s => s.GetRequiredService<TraderAuthenticationProvider>());
builder.Services.AddCascadingAuthenticationState();
builder.Services.AddScoped<IAuthenticationApi, AuthenticationApiClient>();
builder.Services.AddScoped<ICriteriaApi, CriteriaApiClient>();

builder.Services.AddTraderCoreClient(builder);
builder.Services.AddTraderConfigurationEssentials(builder, new ModuleList().Add<ExampleModule>());

var host = builder.Build();
// Bootstrap is awaited before RunAsync, so it finishes before any component renders.
await host.Services.GetRequiredService<IBootstrapper>().Bootstrap();
await host.RunAsync();
