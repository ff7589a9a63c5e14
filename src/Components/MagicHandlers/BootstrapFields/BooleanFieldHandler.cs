/*
 * Renders a bool field as a Bootstrap checkbox: a form-check div holding the input and a label
 * tied to it by the field key. The input's checked state is read through getValue, and each change
 * is sent back through setValue. Only an exact bool type is taken, so bool? fields are left to
 * other handlers.
 */
using Microsoft.AspNetCore.Components;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.BootstrapFields;

/// <summary>Renders an Input checkbox field for bool types.</summary>
/// <seealso cref="IMagicFieldHandler"/>
public class BooleanFieldHandler : IMagicFieldHandler
{
    public bool CanRender(Field field)
    {
        return field.Type == typeof(bool);
    }

    public RenderFragment GetRenderFragment(FieldBase field, object item, Func<object> getValue, Action<object> setValue)
    {
        return builder =>
        {
            int count = 0;
            builder.OpenElement(count, "div");
            builder.AddAttribute(count++, "class", "form-check");

            builder.OpenElement(count++, "input");
            builder.AddAttribute(count++, "class", "form-check-input");
            builder.AddAttribute(count++, "id", field.Key);
            // The box shows the value through checked, and a change passes what the box now shows.
            builder.AddAttribute(count++, "checked", getValue());
            builder.AddAttribute(count++, "type", "checkbox");
            builder.AddAttribute(count++, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (args) => setValue(args.Value)));

            // Required and readonly are added only when the flag is set, so a false flag leaves
            // the attribute off rather than writing it as false.
            if (field.Required)
            {
                builder.AddAttribute(count++, "required", true);
            }

            if (field.IsReadOnly)
            {
                builder.AddAttribute(count++, "readonly", true);
            }

            builder.CloseElement();

            builder.OpenElement(count++, "label");
            // The for value matches the input id taken from field.Key, so clicking the label
            // toggles the box; two fields sharing a key would point at the same id.
            builder.AddAttribute(count++, "for", field.Key);
            builder.AddAttribute(count++, "class", "form-check-label");
            builder.AddContent(count++, field.DisplayName);
            builder.CloseElement();

            builder.CloseElement();
        };
    }
}
