using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.EditorHints;

/// <summary>A content format for Markdown.</summary>
public class MarkdownContentFormat : IFieldContentFormat
{
    /// <summary>Gets the name of the content format.</summary>
    /// <value>The name.</value>
    public string Name
    {
        // The returned name matches the class name, which nameof-based ContentFormat checks rely
        // on.
        get { return "MarkdownContentFormat"; }
    }

    /// <summary>Gets the type of the content format.</summary>
    /// <value>The type.</value>
    public Type Type
    {
        get { return typeof(string); }
    }
}
