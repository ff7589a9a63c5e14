/*
 * Plugs boolean fields into the form's field-handler scheme. CanRender claims fields typed exactly
 * bool, and GetRenderFragment returns a fragment that renders a MagicBoolSelector. The selector is
 * fed the current value from getValue and the field's label, read-only and required flags, and it
 * writes changes back through setValue.
 */
using Microsoft.AspNetCore.Components;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.FieldProviderPattern;
using Field = ZenlaNia.Core.FieldProviderPattern.Field;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.MudBlazorFields
{
    public class BooleanFieldHandler : IMagicFieldHandler 
    {
        public bool CanRender(Field field)
        {
            // Only an exact bool match is accepted, so a bool? field is not claimed by this
            // handler.
            return field.Type == typeof(bool);
        }

        public RenderFragment GetRenderFragment(FieldBase field, object item, Func<object?> getValue, Action<object?> setValue) =>
            builder =>
            {
                var seq = 0;

                builder.OpenComponent(seq, typeof(ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers.MagicBoolSelector));

                // getValue is called each time the fragment renders, so the selector reflects the
                // latest stored value.
                builder.AddAttribute(seq++, "Value", getValue());
                builder.AddAttribute(seq++, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
                    setValue(value)));

                builder.AddAttribute(seq++, "Label", field.DisplayName);
                builder.AddAttribute(seq++, "ReadOnly", field.IsReadOnly);
                builder.AddAttribute(seq++, "Required", field.Required);

                builder.CloseComponent();
            };
    }
}
