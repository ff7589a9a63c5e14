// Stands in for the maker's ZenlaNia.Core.Shared package, which no registry serves.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace ZenlaNia.Core.Shared.ClientModuleConfiguration;

/// <summary>
/// A page a module offers, found by its name or tags.
/// </summary>
public class ClientManagementRoute
{
    public string Name { get; set; } = "";
    public string Route { get; set; } = "";
    public List<string> Tags { get; set; } = new();
}

/// <summary>
/// A client module adds its services and routes through the builder.
/// </summary>
public interface IClientConfigureModule
{
    void Configure(ClientConfigurationBuilder builder);
}

/// <summary>
/// Hands a module the host's services, its configuration and the shared route list.
/// </summary>
public class ClientConfigurationBuilder
{
    public ClientConfigurationBuilder(IServiceCollection services, IConfiguration configuration, List<ClientManagementRoute> routes)
    {
        Services = services;
        Configuration = configuration;
        Routes = routes;
    }

    public IServiceCollection Services { get; }
    public IConfiguration Configuration { get; }
    public List<ClientManagementRoute> Routes { get; }
}
