/*
 * Exposes a single read-only Script string for implementing types to supply.
 */
namespace ZenlaNia.Core.Essentials.Client.Models
{
    public interface IModuleScript
    {
        string Script { get; }
    }
}
