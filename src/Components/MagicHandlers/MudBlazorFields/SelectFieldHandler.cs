/*
 * Renders a string field whose ContentFormat names SelectContentFormat as a MudSelect<string>,
 * matched by the same rule as the Bootstrap select handler. The MudBlazor string handler takes
 * only strings with no format, so the two do not overlap. Label, value, read-only and required
 * state come from the field, and ValueChanged hands the picked string to setValue. Read-only
 * fields get the Filled look with a helper text, others the Outlined look, and each entry in
 * ValueOptions becomes a MudSelectItem.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.EditorHints;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.MudBlazorFields;

/// <summary>A select field handler for the Mudblazor theme.</summary>
public class SelectFieldHandler : IMagicFieldHandler
{
    /// <summary>
    /// If the field has the content format of SelectContentFormat, it can render.
    /// </summary>
    /// <param name="field">The field.</param>
    /// <returns>The boolean.</returns>
    public bool CanRender(Field field)
    {
        return field.Type == typeof(string) && field.ContentFormat == nameof(SelectContentFormat);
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
            builder.OpenComponent(count, typeof(MudSelect<string>));
            builder.AddAttribute(count++, nameof(MudSelect<string>.Label), field.DisplayName);
            builder.AddAttribute(count++, nameof(MudSelect<string>.Value), getValue());
            builder.AddAttribute(count++, nameof(MudSelect<string>.ValueChanged), EventCallback.Factory.Create<string>(this, (value) => setValue(value)));
            builder.AddAttribute(count++, nameof(MudSelect<string>.Immediate), true);
            builder.AddAttribute(count++, nameof(MudSelect<string>.ReadOnly), field.IsReadOnly);
            builder.AddAttribute(count++, nameof(MudSelect<string>.Required), field.Required);

            if (field.IsReadOnly)
            {
                builder.AddAttribute(count++, nameof(MudSelect<string>.Variant), Variant.Filled);
                builder.AddAttribute(count++, nameof(MudSelect<string>.HelperText), "You cannot edit this field");
            }
            else
            {
                builder.AddAttribute(count++, nameof(MudSelect<string>.Variant), Variant.Outlined);
            }

            // Only the Large size hint sets Lines to 3; other hints leave the component's default.
            if (field.SizeHint == FieldSizeHint.Large)
            {
                builder.AddAttribute(count++, nameof(MudSelect<string>.Lines), 3);
            }

            // ChildContent is set only when ValueOptions is non-null, so a null list gives a
            // select with no items.
            if (field.ValueOptions != null)
            {
                // The nested fragment captures count, so its item numbers continue from whatever
                // count holds when MudSelect renders the content, after the outer attributes are
                // done.
                builder.AddAttribute(count++, "ChildContent", (RenderFragment)(builder2 =>
                {
                    foreach (string val in field.ValueOptions)
                    {
                        builder2.OpenComponent(count++, typeof(MudSelectItem<string>));
                        // The value and the shown text are the same option string.
                        builder2.AddAttribute(count++, "Value", val);
                        builder2.AddContent(count++, val);
                        builder2.CloseComponent();
                    }
                }));
            }

            builder.CloseComponent();
        };
    }
}
