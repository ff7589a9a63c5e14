using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.EditorHints;

/// <summary>A content format for a select box.</summary>
public class SelectContentFormat : IFieldContentFormat
{
    /// <summary>Gets the name of the content format.</summary>
    /// <value>The name.</value>
    public string Name
    {
        // SelectFieldHandler checks ContentFormat against nameof(SelectContentFormat), so this
        // string must stay identical to the class name.
        get { return "SelectContentFormat"; }
    }

    /// <summary>Gets the type of the content format.</summary>
    /// <value>The type.</value>
    public Type Type
    {
        get { return typeof(string); }
    }
}
