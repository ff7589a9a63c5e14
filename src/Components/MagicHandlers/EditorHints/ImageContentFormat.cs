using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.EditorHints;

/// <summary>A content format for Images.</summary>
public class ImageContentFormat : IFieldContentFormat
{
    /// <summary>Gets the name of the content format.</summary>
    /// <value>The name.</value>
    public string Name
    {
        // The name equals the class name so that nameof comparisons elsewhere stay consistent.
        get { return "ImageContentFormat"; }
    }

    /// <summary>Gets the type of the content format.</summary>
    /// <value>The type.</value>
    public Type Type
    {
        get { return typeof(string); }
    }
}
