/*
 * Renders int and decimal fields as a Bootstrap floating number input: a form-floating div holding
 * the input, then a label whose for matches the input id. The current value is written straight
 * from getValue. On change, the browser's ChangeEventArgs.Value, a string, goes to setValue
 * without being parsed.
 */
using Microsoft.AspNetCore.Components;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.BootstrapFields;

/// <summary>Renders an Input number fields for integer types.</summary>
/// <seealso cref="IMagicFieldHandler"/>
public class IntegerFieldHandler : IMagicFieldHandler
{
    public bool CanRender(Field field)
    {
        // Only exact int and decimal match; nullable forms such as int? do not.
        return field.Type == typeof(int)
            || field.Type == typeof(decimal);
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
            builder.AddAttribute(count++, "value", getValue());
            builder.AddAttribute(count++, "type", "number");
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

            // Bootstrap floating labels need the label after the input inside the form-floating
            // div, so this order has to stay.
            builder.OpenElement(count++, "label");
            builder.AddAttribute(count++, "for", field.Key);
            builder.AddContent(count++, field.DisplayName);
            builder.CloseElement();

            builder.CloseElement();
        };
    }
}
