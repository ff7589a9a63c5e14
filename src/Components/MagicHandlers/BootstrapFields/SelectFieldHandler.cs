/*
 * Renders a string field whose ContentFormat names SelectContentFormat as a Bootstrap floating
 * select. A form-floating div holds the select, its options come from field.ValueOptions, and a
 * label is bound to it by field.Key. Choosing an option passes the chosen option string to
 * setValue through onchange.
 */
using Microsoft.AspNetCore.Components;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.EditorHints;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.BootstrapFields;

/// <summary>Renders an Select dropdown field for string types with a content format of Select.</summary>
/// <seealso cref="IMagicFieldHandler"/>
public class SelectFieldHandler : IMagicFieldHandler
{
    public bool CanRender(Field field)
    {
        // ContentFormat is compared with the class name, which is the same text
        // SelectContentFormat.Name returns; a string field with any other format, or none, is not
        // taken.
        return field.Type == typeof(string) && field.ContentFormat== nameof(SelectContentFormat);
    }

    public RenderFragment GetRenderFragment(FieldBase field, object item, Func<object> getValue, Action<object> setValue)
    {
        return builder =>
        {
            int count = 0;
            builder.OpenElement(count, "div");
            builder.AddAttribute(count++, "class", "form-floating");

            builder.OpenElement(count, "select");
            builder.AddAttribute(count++, "class", "form-control");
            builder.AddAttribute(count++, "id", field.Key);
            builder.AddAttribute(count++, "value", getValue());
            builder.AddAttribute(count++, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (args) => setValue(args.Value)));

            if (field.Required)
            {
                builder.AddAttribute(count++, "required", true);
            }

            if (field.IsReadOnly)
            {
                builder.AddAttribute(count++, "readonly", true);
            }

            // With null ValueOptions the select renders with no options; an empty list does the
            // same.
            if (field.ValueOptions != null)
            {
                foreach (string option in field.ValueOptions)
                {
                    builder.OpenElement(count++, "option");
                    // Each option uses the same string for its value and its visible text, so what
                    // setValue receives is exactly the listed option.
                    builder.AddAttribute(count++, "value", option);
                    builder.AddContent(count++, option);
                    builder.CloseElement();
                }
            }

            builder.CloseElement();

            builder.OpenElement(count++, "label");
            builder.AddAttribute(count++, "for", field.Key);
            builder.AddContent(count++, field.DisplayName);
            builder.CloseElement();

            builder.CloseElement();
        };
    }
}
