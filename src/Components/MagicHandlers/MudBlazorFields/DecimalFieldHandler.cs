using Microsoft.AspNetCore.Components;
using MudBlazor;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.MudBlazorFields;

/// <summary>The field handler for the Decimal type.</summary>
public class DecimalFieldHandler : IMagicFieldHandler
{
    /// <summary>
    /// If the field is an decimal, it can render.
    /// </summary>
    /// <param name="field">The field.</param>
    /// <returns>The boolean.</returns>
    public bool CanRender(Field field)
    {
        // Both decimal and decimal? are claimed, and the nullable form gets its own generic
        // component below.
        return field.Type == typeof(decimal) || field.Type == typeof(decimal?);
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

            // The component's generic argument has to match the field type exactly. Value is
            // passed as object, so a boxed decimal given to a MudTextField<decimal?> binding, or
            // the other way round, would fail at render time.
            if (field.Type == typeof(decimal))
            {
                builder.OpenComponent(count, typeof(MudTextField<decimal>));
                builder.AddAttribute(count++, nameof(MudTextField<decimal>.ValueChanged), EventCallback.Factory.Create<decimal>(this, (value) => setValue(value)));
            }
            else
            {
                builder.OpenComponent(count, typeof(MudTextField<decimal?>));
                builder.AddAttribute(count++, nameof(MudTextField<decimal?>.ValueChanged), EventCallback.Factory.Create<decimal?>(this, (value) => setValue(value)));
            }

            // Attribute names are taken from MudTextField<decimal?> for both branches; the names
            // are the same for either generic argument.
            builder.AddAttribute(count++, nameof(MudTextField<decimal?>.Label), field.DisplayName);
            builder.AddAttribute(count++, nameof(MudTextField<decimal?>.Value), getValue());
            builder.AddAttribute(count++, nameof(MudTextField<decimal?>.Immediate), true);
            builder.AddAttribute(count++, nameof(MudTextField<decimal?>.ReadOnly), field.IsReadOnly);
            builder.AddAttribute(count++, nameof(MudTextField<decimal?>.Required), field.Required);

            if (field.IsReadOnly)
            {
                builder.AddAttribute(count++, nameof(MudTextField<decimal?>.Variant), Variant.Filled);
                builder.AddAttribute(count++, nameof(MudTextField<decimal?>.HelperText), "You cannot edit this field");
            }
            else
            {
                builder.AddAttribute(count++, nameof(MudTextField<decimal?>.Variant), Variant.Outlined);
            }

            builder.CloseComponent();
        };
    }
}
