// Stands in for the maker's ZenlaNia.Ext package, which no registry serves.
namespace ZenlaNia.Ext;

public static class NullableExtensions
{
    /// <summary>
    /// The value, or defaultValue when there is none.
    /// </summary>
    public static bool ToBool(this bool? value, bool defaultValue) => value ?? defaultValue;
}
