using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.MudBlazorFields;

/// <summary>Handles the render fragment for the DateTime sub-types.</summary>
public class DateTimeFieldHandler : IMagicFieldHandler
{
    /// <summary>
    /// If the field is a datetime, it can render.
    /// </summary>
    /// <param name="field">The field.</param>
    /// <returns>The boolean.</returns>
    public bool CanRender(Field field)
    {
        // Both plain and nullable forms of DateTime and DateTimeOffset are claimed here, so
        // GetRenderFragment has to tell them apart again before binding the value.
        return field.Type == typeof(DateTime) || field.Type == typeof(DateTime?) || field.Type == typeof(DateTimeOffset) || field.Type == typeof(DateTimeOffset?);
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
            builder.OpenComponent(count, typeof(MagicDateTime));
            builder.AddAttribute(count++, nameof(MagicDateTime.DateLabel), field.DisplayName + " (Date)");
            builder.AddAttribute(count++, nameof(MagicDateTime.TimeLabel), field.DisplayName + " (Time)");
            builder.AddAttribute(count++, nameof(MagicDateTime.TimeEnabled), true);
            builder.AddAttribute(count++, nameof(MagicDateTime.Required), field.Required);

            // DateTime values are passed through unchanged, and the edited DateTime? goes straight
            // to setValue, so a cleared nullable date arrives as null.
            if (field.Type == typeof(DateTime) || field.Type == typeof(DateTime?))
            {
                builder.AddAttribute(count++, nameof(MagicDateTime.Value), getValue());
                builder.AddAttribute(count++, nameof(MagicDateTime.ValueChanged), EventCallback.Factory.Create<DateTime?>(this, (value) => setValue(value)));
            }

            if (field.Type == typeof(DateTimeOffset) || field.Type == typeof(DateTimeOffset?))
            {
                // DateTimeOffset values are shown as their clock time without the offset, and an
                // edit is turned back into an offset, the one read, before setValue is called.
                builder.AddAttribute(count++, nameof(MagicDateTime.Value), GetDateTimeFromOffset((DateTimeOffset?)getValue()));
                builder.AddAttribute(count++, nameof(MagicDateTime.ValueChanged), EventCallback.Factory.Create<DateTime?>(this, (value) => setValue(GetOffsetFromDateTime(value, ((DateTimeOffset?)getValue())?.Offset))));
            }

            builder.AddAttribute(count++, nameof(MagicDateTime.ReadOnly), field.IsReadOnly);
            if (field.IsReadOnly)
            {
                builder.AddAttribute(count++, nameof(MagicDateTime.Variant), Variant.Filled);
                builder.AddAttribute(count++, nameof(MagicDateTime.HelperText), "You cannot edit this field");
            }
            else
            {
                builder.AddAttribute(count++, nameof(MagicDateTime.Variant), Variant.Outlined);
            }

            // Only nullable types allow clearing; plain DateTime and DateTimeOffset fields never
            // get NullableEnabled.
            if (field.Type == typeof(DateTime?) || field.Type == typeof(DateTimeOffset?))
            {
                builder.AddAttribute(count++, nameof(MagicDateTime.NullableEnabled), true);
            }

            builder.CloseComponent();
        };
    }

    /// <summary>Gets the date time from offset.</summary>
    /// <param name="dateTimeOffset">The date time offset.</param>
    /// <returns>The date time.</returns>
    public DateTime? GetDateTimeFromOffset(DateTimeOffset? dateTimeOffset)
    {
        // This keeps the wall-clock part and drops the offset. For example, 10:00 +05:00 is shown
        // as 10:00, and null stays null.
        return dateTimeOffset != null ? dateTimeOffset.Value.DateTime : null;
    }

    /// <summary>Gets the offset from date time.</summary>
    /// <param name="dateTime">The date time.</param>
    /// <returns>The date time offset.</returns>
    public DateTimeOffset? GetOffsetFromDateTime(DateTime? dateTime, TimeSpan? offset = null)
    {
        // The clock time keeps the offset that was read; with none (a null value was read), Kind is
        // set to Local before the implicit conversion, so the offset is the browser's local one.
        if (dateTime != null && offset != null)
            return new DateTimeOffset(DateTime.SpecifyKind((DateTime)dateTime, DateTimeKind.Unspecified), offset.Value);
        return dateTime != null ? DateTime.SpecifyKind((DateTime)dateTime, DateTimeKind.Local) : null;
    }
}
