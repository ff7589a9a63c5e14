using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.EditorHints;

/// <summary>A content format for HTML.</summary>
public class HtmlContentFormat : IFieldContentFormat
{
    /// <summary>Gets the name of the content format.</summary>
    /// <value>The name.</value>
    public string Name
    {
        // The name must match the class name, because handlers compare ContentFormat against
        // nameof the class.
        get { return "HtmlContentFormat"; }
    }

    /// <summary>Gets the type of the content format.</summary>
    /// <value>The type.</value>
    public Type Type
    {
        get { return typeof(string); }
    }
}
