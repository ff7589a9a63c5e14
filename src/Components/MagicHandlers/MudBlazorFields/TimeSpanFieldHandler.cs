using Microsoft.AspNetCore.Components;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.MudBlazorFields;

/// <summary>Handles the render fragment for the TimeSpan sub-types.</summary>
public class TimeSpanFieldHandler : IMagicFieldHandler
{
    /// <summary>
    /// If the field is a timeSpan, it can render.
    /// </summary>
    /// <param name="field">The field.</param>
    /// <returns>The boolean.</returns>
    public bool CanRender(Field field)
    {
        // Only non-nullable TimeSpan is claimed, matching the TimeSpan-typed ValueChanged
        // callback.
        return field.Type == typeof(TimeSpan);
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
            builder.OpenComponent(count, typeof(MagicTimeSpan));
            // Required is not forwarded here, and read-only fields get neither the filled variant
            // nor the helper text.
            builder.AddAttribute(count++, nameof(MagicTimeSpan.Value), getValue());
            builder.AddAttribute(count++, nameof(MagicTimeSpan.ValueChanged), EventCallback.Factory.Create<TimeSpan>(this, (value) => setValue(value)));
            builder.AddAttribute(count++, nameof(MagicTimeSpan.Label), field.DisplayName);
            builder.AddAttribute(count++, nameof(MagicTimeSpan.ReadOnly), field.IsReadOnly);
            builder.CloseComponent();
        };
    }
}
