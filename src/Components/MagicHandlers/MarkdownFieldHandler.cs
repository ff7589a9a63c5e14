/*
 * Selects fields whose ContentFormat is the markdown format and renders them as a MarkdownEditor.
 * The editor is bound to the field value through the getValue and setValue delegates.
 */
using Microsoft.AspNetCore.Components;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers
{

    public class MarkdownFieldHandler : IMagicFieldHandler
    {
        public bool CanRender(Field field)
        {
            return field.ContentFormat != null && field.ContentFormat == "MarkdownContentFormat";
        }

        public RenderFragment GetRenderFragment(FieldBase field, object item, Func<object?> getValue, Action<object?> setValue)
        {
            return builder =>
            {
                var index = 0;

                builder.OpenComponent<MarkdownEditor>(index);
                // getValue runs on each render, so the editor shows the value read at the latest
                // render.
                builder.AddAttribute(index++, "Value", getValue());
                // Through delegate contravariance, Action<object?> is accepted where a string
                // action is expected.
                builder.AddAttribute(index++, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                builder.CloseComponent();
            };
        }
    }

}
