using System.Globalization;
using Microsoft.AspNetCore.Components;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.BootstrapFields;

/// <summary>Renders an Input datetime-local field for datetime types.</summary>
/// <seealso cref="IMagicFieldHandler"/>
public class DateFieldHandler : IMagicFieldHandler
{
    public bool CanRender(Field field)
    {
        // This matches the same four types as the MudBlazor date handler.
        return field.Type == typeof(DateTime)
            || field.Type == typeof(DateTime?)
            || field.Type == typeof(DateTimeOffset)
            || field.Type == typeof(DateTimeOffset?);
    }

    public RenderFragment GetRenderFragment(FieldBase field, object item, Func<object> getValue, Action<object> setValue)
    {
        return builder =>
        {
            int count = 0;
            builder.OpenElement(count, "div");
            builder.AddAttribute(count++, "class", "form-floating");

            builder.OpenElement(count++, "input");
            builder.AddAttribute(count++, "class", "form-control");
            builder.AddAttribute(count++, "id", field.Key);
            // The value is written in the form datetime-local takes, and on change the browser's
            // string is passed to setValue as it is, not parsed into a DateTime.
            builder.AddAttribute(count++, "value", (getValue() as IFormattable)?.ToString("yyyy-MM-ddTHH:mm", CultureInfo.InvariantCulture));
            builder.AddAttribute(count++, "type", "datetime-local");
            builder.AddAttribute(count++, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (args) => setValue(args.Value)));

            if (field.Required)
            {
                builder.AddAttribute(count++, "required", true);
            }

            if (field.IsReadOnly)
            {
                builder.AddAttribute(count++, "readonly", true);
            }

            builder.CloseElement();

            // The label comes after the input, which form-floating needs in order to position it.
            builder.OpenElement(count++, "label");
            builder.AddAttribute(count++, "for", field.Key);
            builder.AddContent(count++, field.DisplayName);
            builder.CloseElement();

            builder.CloseElement();
        };
    }
}
