/*
 * Checks what the client registration extensions put into a service container. AddTraderCoreClient
 * is run inside TestHost's host-like setup. The configuration essentials run each listed module
 * with the builder's configuration, collect their routes and add MudBlazor field editors. The
 * public essentials add Bootstrap editors and no dialog service. Two small modules write into a
 * static list, so the tests can see the order in which modules were configured.
 */
using System.Text.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers;
using ZenlaNia.Core.Essentials.Client.Serialization;
using ZenlaNia.Core.Essentials.Client.Services;
using ZenlaNia.Core.Essentials.Client.Startup;
using ZenlaNia.Core.Essentials.Shared.Services;
using ZenlaNia.Core.ExperienceGroupsModule.Shared;
using ZenlaNia.Core.Shared;
using ZenlaNia.Core.Shared.Client.RenderMode;
using ZenlaNia.Core.Shared.ClientModuleConfiguration;
using MudFields = ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.MudBlazorFields;
using BootstrapFields = ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.BootstrapFields;

namespace ZenlaNia.Core.Essentials.Client.Tests;

public class ServiceRegistrationTests
{
    [Fact]
    public void AddTraderCoreClient_registers_what_a_host_resolves()
    {
        // The handler answers every request with an empty 200 response.
        var services = TestHost.Services(new RecordingHandler(_ => new()), new TokenState());

        Assert.IsType<Bootstrapper>(services.GetRequiredService<IBootstrapper>());
        Assert.IsType<HttpClientCaller>(services.GetRequiredService<IHttpClientCaller>());
        Assert.IsType<ClientRenderMode>(services.GetRequiredService<IRenderMode>());
        Assert.NotNull(services.GetRequiredService<ISyncLocalStorageService>());
        Assert.NotNull(services.GetRequiredService<IAuthorizationService>());

        // Two resolves give the same options instance, and the converter inside it is the same
        // instance the container hands out.
        var options = services.GetRequiredService<JsonSerializerOptions>();
        Assert.Same(options, services.GetRequiredService<JsonSerializerOptions>());
        Assert.Same(services.GetRequiredService<KindAwareJsonConverter>(), options.Converters.OfType<KindAwareJsonConverter>().Single());
        Assert.Contains(options.Converters, c => c is ClientCriteriaExpressionJsonConverter);
        Assert.Equal("camelCase", options.PropertyNamingPolicy!.ConvertName("CamelCase"));
    }

    [Fact]
    public void AddTraderConfigurationEssentials_configures_modules_in_order_with_mud_editors()
    {
        // The list is static and shared by every run of this class, so it starts empty.
        Configured.Clear();
        // One module is added by generic type and one by Type. The null IHttpClientCaller lets the
        // scope build services that ask for one without a real caller.
        var services = new ServiceCollection()
            .AddTraderConfigurationEssentials(TestHost.Builder(new() { ["Title"] = "Desk" }), new ModuleList().Add<FirstModule>().Add(typeof(SecondModule)))
            .AddScoped<IHttpClientCaller>(_ => null!)
            .BuildServiceProvider().CreateScope().ServiceProvider;

        // Modules are configured in the order they were listed, each reading "Title" from the
        // builder's configuration.
        Assert.Equal(new[] { "First:Desk", "Second:Desk" }, Configured);
        Assert.Equal(new[] { "Orders", "Trades" }, services.GetRequiredService<IEnumerable<ClientManagementRoute>>().Select(r => r.Name));
        Assert.Collection(services.GetRequiredService<IEnumerable<IClientConfigureModule>>(), m => Assert.IsType<FirstModule>(m), m => Assert.IsType<SecondModule>(m));
        Assert.NotNull(services.GetRequiredService<IDialogService>());
        Assert.IsType<ExperienceGroupsManagementApiClient>(services.GetRequiredService<IExperienceGroupsManagementApi>());

        var handlers = services.GetRequiredService<IEnumerable<IMagicFieldHandler>>().ToList();
        // Twelve editors are registered with the HTML handler first. A single resolve returns the
        // last registration, which is the TimeSpan handler.
        Assert.Equal(12, handlers.Count);
        Assert.IsType<HtmlFieldHandler>(handlers[0]);
        Assert.IsType<MudFields.TimeSpanFieldHandler>(services.GetRequiredService<IMagicFieldHandler>());
    }

    [Fact]
    public void AddTraderPublicEssentials_adds_the_bootstrap_editors_and_no_mud_services()
    {
        var services = new ServiceCollection()
            .AddTraderPublicEssentials(TestHost.Builder(), new ModuleList())
            .BuildServiceProvider();

        // With no modules there are seven Bootstrap editors, the select handler is the last one,
        // no dialog service exists and the route list is empty.
        Assert.Equal(7, services.GetServices<IMagicFieldHandler>().Count());
        Assert.IsType<BootstrapFields.SelectFieldHandler>(services.GetRequiredService<IMagicFieldHandler>());
        Assert.Null(services.GetService<IDialogService>());
        Assert.Empty(services.CreateScope().ServiceProvider.GetRequiredService<IEnumerable<ClientManagementRoute>>());
    }

    /// <summary>
    /// The modules can reach no test instance, so they record their calls in this static list.
    /// </summary>
    private static readonly List<string> Configured = new();

    public class FirstModule : IClientConfigureModule
    {
        public void Configure(ClientConfigurationBuilder builder)
        {
            Configured.Add("First:" + builder.Configuration["Title"]);
            builder.Routes.Add(new ClientManagementRoute { Name = "Orders", Route = "/orders" });
        }
    }

    public class SecondModule : IClientConfigureModule
    {
        public void Configure(ClientConfigurationBuilder builder)
        {
            Configured.Add("Second:" + builder.Configuration["Title"]);
            builder.Routes.Add(new ClientManagementRoute { Name = "Trades", Route = "/trades" });
        }
    }
}
