/*
 * Builds the service provider the registration tests resolve from, with the registrations a
 * WebAssembly host makes around AddTraderCoreClient. HTTP goes to a RecordingHandler that keeps
 * each request and its body. The host builder is made without its constructor, with only its
 * configuration set. TokenState gives the auth services a plain token holder.
 */
using System.Net;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using Bunit;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ZenlaNia.Core.AuthenticationModule.Shared;
using ZenlaNia.Core.Essentials.Client.Startup;
using ZenlaNia.Core.Shared.Client.StateManagement;
using ZenlaNia.Core.UserAuthenticationModule.Shared;

namespace ZenlaNia.Core.Essentials.Client.Tests;

/// <summary>
/// Does the host's part for the service tests: the registrations a Blazor WebAssembly app makes
/// around AddTraderCoreClient, with the HTTP calls answered in-process.
/// </summary>
internal static class TestHost
{
    public static IServiceProvider Services(RecordingHandler handler, IAuthState authState, Action<IServiceCollection>? more = null)
    {
        var services = new ServiceCollection();
        // disposeHandler: false keeps the shared handler, and its recorded requests, usable after
        // a scope disposes its client.
        services.AddScoped(_ => new HttpClient(handler, disposeHandler: false) { BaseAddress = new Uri("http://localhost/") });
        services.AddSingleton(authState);
        services.AddSingleton(new BunitJSInterop().JSRuntime);
        services.AddLogging();
        services.AddScoped<TraderAuthenticationProvider>();
        // The interface resolves to the concrete registration, so both give the same instance
        // within a scope.
        services.AddScoped<ITraderAuthenticationProvider>(s => s.GetRequiredService<TraderAuthenticationProvider>());
        services.AddScoped<IAuthenticationApi, AuthenticationApiClient>();
        // Extra registrations run before AddTraderCoreClient.
        more?.Invoke(services);
        services.AddTraderCoreClient(Builder());
        // Returns a scope's provider, so scoped services resolve directly.
        return services.BuildServiceProvider().CreateScope().ServiceProvider;
    }

    /// <summary>
    /// CreateDefault needs the browser, so the builder is made bare with its configuration set.
    /// </summary>
    public static WebAssemblyHostBuilder Builder(Dictionary<string, string?>? settings = null)
    {
        // The constructor is skipped, so every field stays at its default. Only Configuration is
        // then written, through its backing field, and null settings give an empty configuration.
        var builder = (WebAssemblyHostBuilder)RuntimeHelpers.GetUninitializedObject(typeof(WebAssemblyHostBuilder));
        var hostConfiguration = new WebAssemblyHostConfiguration();
        hostConfiguration.AddInMemoryCollection(settings ?? new());
        typeof(WebAssemblyHostBuilder).GetField("<Configuration>k__BackingField", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
            .SetValue(builder, hostConfiguration);
        return builder;
    }
}

internal class TokenState : IAuthState
{
    /// <summary>
    /// The token value that the auth services read.
    /// </summary>
    public State<string> Token { get; } = new();
}

internal class RecordingHandler : HttpMessageHandler
{
    private readonly Func<HttpRequestMessage, HttpResponseMessage> _respond;

    public RecordingHandler(Func<HttpRequestMessage, HttpResponseMessage> respond) => _respond = respond;

    /// <summary>
    /// Every request received, with its body read as text, or null when it had no content.
    /// </summary>
    public List<(HttpRequestMessage Request, string? Body)> Requests { get; } = new();

    public static HttpResponseMessage Json(object body) => new(HttpStatusCode.OK) { Content = JsonContent.Create(body) };

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The body is read and stored before the response is made.
        Requests.Add((request, request.Content is null ? null : await request.Content.ReadAsStringAsync(cancellationToken)));
        return _respond(request);
    }
}
