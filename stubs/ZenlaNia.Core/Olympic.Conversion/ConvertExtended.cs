// Stands in for the maker's Olympic.Conversion package, which no registry serves.
using System.ComponentModel;
using System.Globalization;

namespace Olympic.Conversion;

public static class ConvertExtended
{
    /// <summary>
    /// Converts value to type: null, the same type, nullable targets, enums, strings to numbers,
    /// dates and bools, and IConvertible values. False when it cannot.
    /// </summary>
    public static bool TryChangeType(object? value, Type type, out object? result)
    {
        result = null;
        var underlying = Nullable.GetUnderlyingType(type);
        var target = underlying ?? type;

        if (value is null || (underlying is not null && value is string s && string.IsNullOrWhiteSpace(s)))
            return !type.IsValueType || underlying is not null;

        if (type.IsInstanceOfType(value))
        {
            result = value;
            return true;
        }

        try
        {
            if (target.IsEnum && value is not string)
                result = Enum.ToObject(target, value);
            else if (value is string text && TypeDescriptor.GetConverter(target) is { } converter && converter.CanConvertFrom(typeof(string)))
                result = converter.ConvertFromString(null, CultureInfo.InvariantCulture, text.Trim());
            else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            else
                return false;

            return true;
        }
        catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException or ArgumentException or NotSupportedException)
        {
            result = null;
            return false;
        }
    }
}
