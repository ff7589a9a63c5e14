using Microsoft.AspNetCore.Components;
using MudBlazor;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.MudBlazorFields;

/// <summary>The field handler for the Integer type.</summary>
public class IntegerFieldHandler : IMagicFieldHandler
{
    /// <summary>
    /// If the field is an int, it can render.
    /// </summary>
    /// <param name="field">The field.</param>
    /// <returns>The boolean.</returns>
    public bool CanRender(Field field)
    {
        // Both int and int? are claimed, and each gets a matching generic MudTextField.
        return field.Type == typeof(int?) || field.Type == typeof(int);
    }

    /// <summary>
    /// Gets the render fragment.
    /// </summary>
    /// <param name="field">The field.</param>
    /// <param name="item">The item to edit.</param>
    /// <param name="getValue">The Get function for the field.</param>
    /// <param name="setValue">The set function for the field.</param>
    /// <returns>The render fragment.</returns>
    public RenderFragment GetRenderFragment(FieldBase field, object item, Func<object> getValue, Action<object> setValue)
    {
        return builder =>
        {
            var count = 0;

            // The component is chosen from the exact field type so that the Value attribute and
            // the ValueChanged callback type agree with it.
            if (field.Type == typeof(int))
            {
                builder.OpenComponent(count, typeof(MudTextField<int>));
                builder.AddAttribute(count++, nameof(MudTextField<int>.ValueChanged), EventCallback.Factory.Create<int>(this, (value) => setValue(value)));
            }
            else
            {
                builder.OpenComponent(count, typeof(MudTextField<int?>));
                builder.AddAttribute(count++, nameof(MudTextField<int?>.ValueChanged), EventCallback.Factory.Create<int?>(this, (value) => setValue(value)));
            }

            builder.AddAttribute(count++, nameof(MudTextField<int>.Label), field.DisplayName);
            builder.AddAttribute(count++, nameof(MudTextField<int>.Value), getValue());
            builder.AddAttribute(count++, nameof(MudTextField<int>.Immediate), true);
            builder.AddAttribute(count++, nameof(MudTextField<int>.ReadOnly), field.IsReadOnly);
            builder.AddAttribute(count++, nameof(MudTextField<int>.Required), field.Required);

            if (field.IsReadOnly)
            {
                builder.AddAttribute(count++, nameof(MudTextField<int?>.Variant), Variant.Filled);
                builder.AddAttribute(count++, nameof(MudTextField<int?>.HelperText), "You cannot edit this field");
            }
            else
            {
                builder.AddAttribute(count++, nameof(MudTextField<int?>.Variant), Variant.Outlined);
            }

            builder.CloseComponent();
        };
    }
}
