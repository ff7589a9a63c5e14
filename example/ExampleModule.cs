using ZenlaNia.Core.Shared.ClientModuleConfiguration;

namespace ZenlaNia.Core.Essentials.Client.Example;

/// <summary>
/// The example's module: its offer store and the pages TopSearch finds.
/// </summary>
public class ExampleModule : IClientConfigureModule
{
    public void Configure(ClientConfigurationBuilder builder)
    {
        builder.Services.AddSingleton<OfferStore>();
        builder.Routes.Add(new ClientManagementRoute { Name = "Offers", Route = "/offers", Tags = { "list", "sales" } });
        builder.Routes.Add(new ClientManagementRoute { Name = "New Offer", Route = "/offers/new", Tags = { "create", "sales" } });
    }
}
