/*
 * Registers the client's services in the dependency container. AddTraderCoreClient sets up local
 * storage, authorization, the bootstrapper, the HTTP caller and a scoped JsonSerializerOptions
 * with its converters. The two essentials methods first create and configure each listed module,
 * then add either the MudBlazor or the Bootstrap field handlers. The MudBlazor path also sets
 * snackbar options and registers the experience-groups API client. ModuleList keeps module types
 * in the order of its Add calls, which is the order in which the modules configure.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZenlaNia.Core.CriteriaModule.Shared;
using ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder;
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers;
using ZenlaNia.Core.Essentials.Client.Serialization;
using ZenlaNia.Core.Essentials.Client.Services;
using ZenlaNia.Core.Essentials.Shared.Services;
using ZenlaNia.Core.ExperienceGroupsModule.Shared;
using ZenlaNia.Core.FieldProviderPattern;
using ZenlaNia.Core.SearchReaderPattern;
using ZenlaNia.Core.Shared;
using ZenlaNia.Core.Shared.ClientModuleConfiguration;
using ZenlaNia.Core.Shared.Client.RenderMode;
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.EditorHints;
using Blazored.LocalStorage;
using MudFields = ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.MudBlazorFields;
using BootstrapFields = ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.BootstrapFields;

namespace ZenlaNia.Core.Essentials.Client.Startup;

public static class ConfigureServicesExtensions
{
    public static IServiceCollection AddTraderCoreClient(
        this IServiceCollection services,
        WebAssemblyHostBuilder builder)
    {
        services.AddBlazoredLocalStorage();
        services.AddOptions();
        services.AddAuthorizationCore();

        services.AddScoped<IBootstrapper, Bootstrapper>();
        services.AddScoped<IHttpClientCaller, HttpClientCaller>();
        services.AddScoped<IRenderMode, ClientRenderMode>(); 

        // These converters are scoped so that the options factory below can resolve them, and they
        // are shared with anything else in the same scope.
        services.AddScoped<KindAwareJsonConverter>();
        services.AddScoped<ObjectToInferredTypesConverter>();
        // Each scope gets one options instance, which HttpClientCaller receives. Converter order
        // matters, because System.Text.Json uses the first converter in this list that can handle
        // a type.
        services.AddScoped<JsonSerializerOptions>(s => new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            Converters = { s.GetRequiredService<KindAwareJsonConverter>(), s.GetRequiredService<ObjectToInferredTypesConverter>(), 
                new KindAwareListJsonConverterFactory(), new JsonStringEnumConverter(), new ClientCriteriaExpressionJsonConverter() }
        });

        return services;
    }

    public static IServiceCollection AddTraderConfigurationEssentials(
        this IServiceCollection services,
        WebAssemblyHostBuilder builder,
        ModuleList moduleList)
    {
        // Module registrations come before the Mud services and field handlers. For a single
        // resolve of a service type, the last registration wins.
        return RegisterTraderCoreClientModules(services, builder, moduleList)
            .AddMudServices(c =>
            {
                // Snackbars stay visible for 2000 milliseconds, which is two seconds, and appear
                // at the bottom right.
                c.SnackbarConfiguration.VisibleStateDuration = 2000;
                c.SnackbarConfiguration.PositionClass = Defaults.Classes.Position.BottomRight;
            })
            .AddMudBlazorFieldHandlers()
            .AddScoped<IExperienceGroupsManagementApi, ExperienceGroupsManagementApiClient>();
    }

    public static IServiceCollection AddTraderPublicEssentials(
        this IServiceCollection services,
        WebAssemblyHostBuilder builder,
        ModuleList moduleList)
    {
        return RegisterTraderCoreClientModules(services, builder, moduleList)
            .AddBootstrapFieldHandlers();
    }

    /// <summary>
    /// Will register all field handlers
    /// </summary>
    public static IServiceCollection AddMudBlazorFieldHandlers(
        this IServiceCollection services)
    {
        // Each handler is another registration of the same interface. Resolving
        // IEnumerable<IMagicFieldHandler> yields all ten in this order, while a single resolve
        // gets the last one.
        return services
            .AddSingleton<IFieldContentFormat, HtmlContentFormat>()
            .AddSingleton<IFieldContentFormat, MarkdownContentFormat>()
            .AddSingleton<IFieldContentFormat, SelectContentFormat>()
            .AddSingleton<IFieldContentFormat, ImageContentFormat>()
            .AddSingleton<IMagicFieldHandler, HtmlFieldHandler>()
            .AddSingleton<IMagicFieldHandler, MarkdownFieldHandler>()
            .AddSingleton<IMagicFieldHandler, MudFields.StringFieldHandler>()
            .AddSingleton<IMagicFieldHandler, MudFields.IntegerFieldHandler>()
            .AddSingleton<IMagicFieldHandler, MudFields.DecimalFieldHandler>()
            .AddSingleton<IMagicFieldHandler, MudFields.DateTimeFieldHandler>()
            .AddSingleton<IMagicFieldHandler, MudFields.DayOfWeekFieldHandler>()
            .AddSingleton<IMagicFieldHandler, MudFields.BooleanFieldHandler>()
            .AddSingleton<IMagicFieldHandler, MudFields.CriteriaExpressionFieldHandler>()
            .AddSingleton<IMagicFieldHandler, MudFields.ChipSetFieldHandler>()
            .AddSingleton<IMagicFieldHandler, MudFields.SelectFieldHandler>()
            .AddSingleton<IMagicFieldHandler, MudFields.TimeSpanFieldHandler>();
    }

    /// <summary>
    /// Will register all field handlers
    /// </summary>
    public static IServiceCollection AddBootstrapFieldHandlers(
        this IServiceCollection services)
    {
        // Registers the same four content formats as the MudBlazor set, together with five
        // Bootstrap field handlers in place of the ten MudBlazor ones.
        return services
            .AddSingleton<IFieldContentFormat, HtmlContentFormat>()
            .AddSingleton<IFieldContentFormat, MarkdownContentFormat>()
            .AddSingleton<IFieldContentFormat, SelectContentFormat>()
            .AddSingleton<IFieldContentFormat, ImageContentFormat>()
            .AddSingleton<IMagicFieldHandler, HtmlFieldHandler>()
            .AddSingleton<IMagicFieldHandler, MarkdownFieldHandler>()
            .AddSingleton<IMagicFieldHandler, BootstrapFields.StringFieldHandler>()
            .AddSingleton<IMagicFieldHandler, BootstrapFields.DateFieldHandler>()
            .AddSingleton<IMagicFieldHandler, BootstrapFields.BooleanFieldHandler>()
            .AddSingleton<IMagicFieldHandler, BootstrapFields.IntegerFieldHandler>()
            .AddSingleton<IMagicFieldHandler, BootstrapFields.SelectFieldHandler>();
    }

    public static IServiceCollection RegisterTraderCoreClientModules(
        this IServiceCollection services,
        WebAssemblyHostBuilder builder,
        ModuleList moduleList)
    {
        var routes = new List<ClientManagementRoute>();
        var modules = new List<IClientConfigureModule>();

        // Modules register through this builder, which carries the services, the host
        // configuration and the routes list shared below.
        var clientConfigBuilder =
            new ClientConfigurationBuilder(services, builder.Configuration, routes);

        foreach (var type in moduleList.ModuleTypes)
        {
            // Each type needs a public parameterless constructor. A type that is not an
            // IClientConfigureModule becomes null here, so the Configure call then throws
            // NullReferenceException.
            var module = Activator.CreateInstance(type) as IClientConfigureModule;

            module.Configure(clientConfigBuilder);

            modules.Add(module);
        }

        // The factories return the same lists each time, so every scope sees the module instances
        // built here and any routes added during Configure.
        services.AddScoped<IEnumerable<ClientManagementRoute>>(s => routes);
        services.AddScoped<IEnumerable<IClientConfigureModule>>(s => modules);
        
        return services;
    }
}

public class ModuleList
{
    public List<Type> ModuleTypes { get; }

    public ModuleList()
    {
        ModuleTypes = new List<Type>();
    }

    /// <summary>
    /// Add returns the list so calls can chain. For example, new
    /// ModuleList().Add&lt;A&gt;().Add(typeof(B)) keeps A before B.
    /// </summary>
    public ModuleList Add<T>()
    {
        this.ModuleTypes.Add(typeof(T));

        return this;
    }

    public ModuleList Add(Type type)
    {
        this.ModuleTypes.Add(type);

        return this;
    }
}
