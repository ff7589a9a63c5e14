using Microsoft.AspNetCore.Components;
using MudBlazor;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.MudBlazorFields;

/// <summary>The field handler for the DayOfWeek type.</summary>
public class DayOfWeekFieldHandler : IMagicFieldHandler
{
    /// <summary>
    /// If the field is a DayOfWeek, it can render.
    /// </summary>
    /// <param name="field">The field.</param>
    /// <returns>The boolean.</returns>
    public bool CanRender(Field field)
    {
        // Only the plain enum is claimed; a DayOfWeek? field is not handled here.
        return field.Type == typeof(DayOfWeek);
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
            // Every option is typed MudSelectItem<DayOfWeek>, so the bound value must be a
            // DayOfWeek and never an int.
            builder.OpenComponent(count, typeof(MudSelect<System.DayOfWeek>));
            builder.AddAttribute(count++, "ChildContent", (RenderFragment)(builder1 =>
            {
                // One item is added per enum member, in declaration order from Sunday to Saturday.
                // No display text is given, so the item shows the value itself.
                foreach (object val in Enum.GetValues(typeof(DayOfWeek)))
                {
                    builder1.OpenComponent(count++, typeof(MudSelectItem<System.DayOfWeek>));
                    builder1.AddAttribute(count++, "Value", val);
                    builder1.CloseComponent();
                }
            }));

            builder.AddAttribute(count++, "Label", field.DisplayName);
            builder.AddAttribute(count++, "Value", getValue());
            // The ValueChanged callback is typed DayOfWeek to match the select's generic argument,
            // and it boxes the enum before passing it to setValue.
            builder.AddAttribute(count++, nameof(MudSelect<DayOfWeek>.ValueChanged), EventCallback.Factory.Create<DayOfWeek>(this, (value) => setValue(value)));
            builder.AddAttribute(count++, "Immediate", true);
            builder.AddAttribute(count++, "ReadOnly", field.IsReadOnly);
            builder.AddAttribute(count++, "Required", field.Required);

            if (field.IsReadOnly)
            {
                builder.AddAttribute(count++, "Variant", Variant.Filled);
                builder.AddAttribute(count++, "HelperText", "You cannot edit this field");
            }
            else
            {
                builder.AddAttribute(count++, "Variant", Variant.Outlined);
            }

            builder.CloseComponent();
        };
    }
}
