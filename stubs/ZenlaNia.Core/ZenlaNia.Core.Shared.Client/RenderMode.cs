// Stands in for the maker's ZenlaNia.Core.Shared.Client package, which no registry serves.
namespace ZenlaNia.Core.Shared.Client.RenderMode;

/// <summary>
/// Where the app renders; the browser client registers ClientRenderMode.
/// </summary>
public interface IRenderMode
{
}

public class ClientRenderMode : IRenderMode
{
}
