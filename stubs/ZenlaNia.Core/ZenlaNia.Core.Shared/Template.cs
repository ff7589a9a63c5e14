// Stands in for the maker's ZenlaNia.Core.Shared package, which no registry serves.
namespace ZenlaNia.Core.Shared.Generics;

/// <summary>
/// Holds the item that a form edits.
/// </summary>
public class Template<TItem>
{
    public Template(TItem instance)
    {
        Instance = instance;
    }

    public TItem Instance { get; }
}
