/*
 * Contract for a handler that decides whether it can render a given field and, if so, produces its
 * UI.
 */
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.FieldProviderPattern;
using Microsoft.AspNetCore.Components;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers
{
    public interface IMagicFieldHandler
    {
        bool CanRender(Field field);

        RenderFragment GetRenderFragment(FieldBase field, object item, Func<object> getValue, Action<object> setValue);
    }
}
