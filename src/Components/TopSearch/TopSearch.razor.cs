/*
 * Route search box: Search suggests names of injected management routes, and NavigateToPath
 * navigates to the route with the chosen name.
 */
using Microsoft.AspNetCore.Components;
using ZenlaNia.Core.Shared.ClientModuleConfiguration;

namespace ZenlaNia.Core.Essentials.Client.Components.TopSearch
{
    public partial class TopSearch
    {
        private string SearchValue { get; set; }

        private async Task<IEnumerable<string>> Search(string value)
        {
            // Blank or whitespace input yields no suggestions instead of matching every route.
            if (string.IsNullOrWhiteSpace(value))
            {
                return new List<string>();
            }

            // Routes without a path are skipped. A route matches when its name or any tag contains
            // the text, ignoring case, so typing "use" matches a route named "Users".
            return ManagementRoutes.Where(r => !string.IsNullOrWhiteSpace(r.Route) && (r.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase) || r.Tags.Any(v => v.Contains(value, StringComparison.InvariantCultureIgnoreCase)))).Select(r => r.Name).ToList();
        }

        private void NavigateToPath(string value)
        {
            // The match is by exact, case-sensitive name, and the first wins if names repeat. An
            // unknown name does nothing.
            var route = ManagementRoutes.FirstOrDefault(v => v.Name == value);
            if (route != null)
            {
                NavigationManager.NavigateTo(route.Route);
            }

        }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private IEnumerable<ClientManagementRoute> ManagementRoutes { get; set; }
    }
}
