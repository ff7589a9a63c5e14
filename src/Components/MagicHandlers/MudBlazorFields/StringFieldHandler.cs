using Microsoft.AspNetCore.Components;
using MudBlazor;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.FieldProviderPattern;
using FieldType = ZenlaNia.Core.Essentials.Client.Components.MagicForm.FieldType;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.MudBlazorFields;

/// <summary>Renders the editors for strings.</summary>
public class StringFieldHandler : IMagicFieldHandler
{
    /// <summary>
    /// If the field is a string (and base contentFormat), it can render.
    /// </summary>
    /// <param name="field">The field.</param>
    /// <returns>The boolean.</returns>
    public bool CanRender(Field field)
    {
        // Only strings with a null or empty ContentFormat are claimed. Any named format, such as
        // Select, is left for another handler.
        return field.Type == typeof(string) && string.IsNullOrEmpty(field.ContentFormat);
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
            builder.OpenComponent(count, typeof(MudTextField<string>));
            builder.AddAttribute(count++, nameof(MudTextField<string>.Label), field.DisplayName);
            builder.AddAttribute(count++, nameof(MudTextField<string>.Value), getValue());
            builder.AddAttribute(count++, nameof(MudTextField<string>.ValueChanged), EventCallback.Factory.Create<string>(this, (value) => setValue(value)));
            builder.AddAttribute(count++, nameof(MudTextField<string>.Immediate), true);
            builder.AddAttribute(count++, nameof(MudTextField<string>.ReadOnly), field.IsReadOnly);
            builder.AddAttribute(count++, nameof(MudTextField<string>.Required), field.Required);

            if (field.IsReadOnly)
            {
                builder.AddAttribute(count++, nameof(MudTextField<string>.Variant), Variant.Filled);
                builder.AddAttribute(count++, nameof(MudTextField<string>.HelperText), "You cannot edit this field");
            }
            else
            {
                builder.AddAttribute(count++, nameof(MudTextField<string>.Variant), Variant.Outlined);
            }

            // Large size hints render a three-line text area instead of a single-line input.
            if (field.SizeHint == FieldSizeHint.Large)
            {
                builder.AddAttribute(count++, nameof(MudTextField<string>.Lines), 3);
            }

            // If the field is a code type, use a monospaced font
            if (field.FieldType == FieldType.Code)
            {
                builder.AddAttribute(count++, "Style", "font-family: Consolas, Menlo, Monaco, Lucida Console, Liberation Mono, DejaVu Sans Mono, Bitstream Vera Sans Mono, Courier New, monospace, serif;");
            }

            builder.CloseComponent();
        };
    }
}
