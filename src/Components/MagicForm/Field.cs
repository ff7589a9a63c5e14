/*
 * Declares the parameters a form field carries and registers each Field<TItem> with its enclosing
 * form. Field<TItem> gets the form through a cascading parameter, checks that the form and Key are
 * present, and hands itself to the form during initialization. FieldSizeHintProvider picks a
 * layout size for a non-generic Field by testing its CLR type first and its Key second, using the
 * two extension methods at the end.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm;

public abstract class FieldBase : ComponentBase
{
    [Parameter]
    public string Key { get; set; }
    [Parameter] 
    public string DisplayName { get; set; }
    [Parameter]
    public Func<object> GetValue { get; set; }
    [Parameter]
    public Action<object> SetValue { get; set; }
    [Parameter]
    public bool IsReadOnly { get; set; }
    [Parameter]
    public bool Required { get; set; }
    [Parameter]
    public FieldSizeHint? SizeHint { get; set; }
    [Parameter]
    public string ContentFormat { get; set; }
    [Parameter]
    public string Placeholder { get; set; }
    [Parameter]
    public FieldType FieldType { get; set; }
    [Parameter]
    public List<string> ValueOptions { get; set; } = new();
    [Parameter]
    public bool Visible { get; set; } = true;
    /// <summary>
    /// Type and Source lack [Parameter], so markup cannot set them and code must assign them.
    /// </summary>
    public Type Type { get; set; }
    public Field Source { get; set; }
}

public class Field<TItem> : FieldBase
{
    [Parameter]
    public RenderFragment<TItem> ChildContent { get; set; }
    /// <summary>
    /// Filled from an enclosing CascadingValue; MagicForm cascades itself, and a
    /// MagicForm&lt;TItem&gt; is assignable to this MagicFormBase&lt;TItem&gt; property.
    /// </summary>
    [CascadingParameter] 
    private MagicFormBase<TItem> Parent { get; set; }
    
    protected override void OnInitialized()
    {
        if (Parent == null)
        {
            throw new ArgumentNullException(nameof(Parent),"Field must exist within a MagicForm");
        }

        if (Key == null)
        {
            throw new ArgumentNullException("Field components must reference a 'Key'");
        }
        
        // OnInitialized runs once per component instance, so each Field registers once.
        Parent.AddField(this);
        base.OnInitialized();
    }
    
    /// <summary>
    /// Renders no markup; the field contributes only the values it passed to Parent.AddField.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        
    }
}

public static class FieldSizeHintProvider
{
    /// <summary>
    /// Creates a field size hint from the field given a criteria list
    /// </summary>
    public static FieldSizeHint GetHint(Field field)
    {
        // The lists hold exact types and their nullable forms, so long, short or string pass both
        // type checks and go on to the key check.
        List<Type> tinyTypeList = new()
        {
            typeof(int), typeof(int?),
            typeof(bool), typeof(bool?)
        };
        List<Type> smallTypeList = new()
        {
            typeof(decimal), typeof(decimal?), 
            typeof(double), typeof(double?),
            typeof(float), typeof(float?),
            typeof(DateTime), typeof(DateTime?), 
            typeof(DateTimeOffset), typeof(DateTimeOffset?)
        };
        List<string> largeStringList = new()
        {
            "description","note"
        };
        
        //Returns a Tiny for FieldTypes "int" or "bool",
        //Returns a Small for FieldTypes "double", "decimal", "float", "datetime"
        //Returns a Large for Keys containing 'description' or 'note'
        if (field.Type.TypeMatch(tinyTypeList))
        {
            return FieldSizeHint.Tiny;
        }

        if (field.Type.TypeMatch(smallTypeList))
        {
            return FieldSizeHint.Small;
        }
        
        // Reached only for types in neither list, and Key must be non-null because StringMatch
        // calls Contains on it. For example, a string field keyed 'InternalNote' contains 'note'
        // ignoring case and gets Large, while an int keyed 'noteCount' already returned Tiny.
        if (field.Key.StringMatch(largeStringList))
        {
            return FieldSizeHint.Large;
        }
        
        return FieldSizeHint.Default;
    }
}

public static class FieldSizeHintProviderExtensions
{
    /// <summary> return true if fieldKey contains any of the search terms </summary>
    public static bool StringMatch(this string fieldKey, List<string> searchTerms)
    {
        // Substring test under the current culture, ignoring case; an empty term list yields
        // false.
        if (searchTerms.Any(term =>
                fieldKey.Contains(term, StringComparison.CurrentCultureIgnoreCase)))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    /// <summary> return true if fieldType is one of these </summary>
    public static bool TypeMatch(this Type fieldType, List<Type> typeList)
    {
        // Uses Type equality, so a derived type does not match a listed base type, and a null
        // fieldType returns false.
        if (typeList.Contains(fieldType))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
