/*
 * Supplies a Bootstrap floating-label text input for string fields that have no content format.
 * CanRender is the selection test. GetRenderFragment builds an input whose value comes from
 * getValue and whose change event passes the raw entered value to setValue, with a label tied to
 * it through the field's Key.
 */
using Microsoft.AspNetCore.Components;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.BootstrapFields;

public class StringFieldHandler : IMagicFieldHandler
{
    public bool CanRender(Field field)
    {
        // A string field with any non-empty ContentFormat is rejected here.
        return field.Type == typeof(string) && string.IsNullOrEmpty(field.ContentFormat);
    }
    
    public RenderFragment GetRenderFragment(FieldBase field, object item, Func<object> getValue, Action<object> setValue)
    {
        return builder =>
        {
            int sequenceNum = 0;
                
            builder.OpenElement(sequenceNum, "div");
            builder.AddAttribute(sequenceNum++, "class", "form-floating");
            
            builder.OpenElement(sequenceNum++, "input");
            builder.AddAttribute(sequenceNum++, "class", "form-control");
            builder.AddAttribute(sequenceNum++, "id", field.Key);
            builder.AddAttribute(sequenceNum++, "value", getValue.Invoke());
            // onchange fires when the edit is committed, such as on blur, not on each keystroke;
            // args.Value carries the entered text.
            builder.AddAttribute(sequenceNum++, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, args =>
            {
                setValue.Invoke(args.Value);
            }));
            // The required and readonly attributes are added only when their flags are true, so
            // false flags leave them off entirely.
            if (field.Required)
            {
                builder.AddAttribute(sequenceNum++, "required", true);
            }
            if (field.IsReadOnly)
            {
                builder.AddAttribute(sequenceNum++, "readonly", true);
            }
            builder.CloseElement();
            
            builder.OpenElement(sequenceNum++, "label");
            builder.AddAttribute(sequenceNum++, "for", field.Key);
            builder.AddContent(sequenceNum++, field.DisplayName);
            builder.CloseElement();
            
            builder.CloseElement();
        };
    }
}
