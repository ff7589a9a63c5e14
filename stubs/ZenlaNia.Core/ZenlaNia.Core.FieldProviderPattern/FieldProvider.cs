// Stands in for the maker's ZenlaNia.Core.FieldProviderPattern package, which no registry serves.
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Olympic.Conversion;

namespace ZenlaNia.Core.FieldProviderPattern;

/// <summary>
/// One editable value of a model, learned from its property.
/// </summary>
public class Field
{
    public string Key { get; set; } = "";
    public Type Type { get; set; } = typeof(object);
    public object? Source { get; set; }
    public bool IsReadOnly { get; set; }
    public bool Required { get; set; }
    public string? ContentFormat { get; set; }
    public List<string> ValueOptions { get; set; } = new();
    public string? Placeholder { get; set; }
}

public interface IFieldContentFormat
{
    string Name { get; }
    Type Type { get; }
}

/// <summary>
/// Describes T's public readable properties as fields and reads and writes them by key.
/// </summary>
public class FieldProvider<T>
{
    private const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance;

    public IEnumerable<Field> GetFields() =>
        typeof(T).GetProperties(Flags)
            .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
            .Select(p => new Field
            {
                Key = p.Name,
                Type = p.PropertyType,
                Source = p,
                IsReadOnly = p.SetMethod is not { IsPublic: true },
                Required = p.IsDefined(typeof(RequiredAttribute)),
                ContentFormat = p.GetCustomAttribute<UIHintAttribute>()?.UIHint,
                ValueOptions = p.GetCustomAttribute<AllowedValuesAttribute>()?.Values.Select(v => v?.ToString() ?? "").ToList() ?? new(),
                Placeholder = p.GetCustomAttribute<DisplayAttribute>()?.GetPrompt()
            });

    public object? GetValue(T item, string key) =>
        typeof(T).GetProperty(key, Flags | BindingFlags.IgnoreCase)?.GetValue(item);

    /// <summary>
    /// Converts the value to the property's type first, since plain inputs hand back raw strings.
    /// A value that does not convert leaves the property as it was.
    /// </summary>
    public void SetValue(T item, string key, object? value)
    {
        var property = typeof(T).GetProperty(key, Flags | BindingFlags.IgnoreCase);

        if (property is not null && ConvertExtended.TryChangeType(value, property.PropertyType, out var converted))
            property.SetValue(item, converted);
    }
}
