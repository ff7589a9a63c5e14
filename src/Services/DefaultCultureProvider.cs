/*
 * Formats currency and dates for display using copies of the current thread culture's formats,
 * with the currency symbol set to "$". Date format overrides are bound from the configuration
 * section named by this class's full type name. When a requested format string equals an
 * override's Format, its Override string is used instead.
 */
using Humanizer;
using Microsoft.Extensions.Configuration;
using System.Globalization;
using ZenlaNia.Core.Essentials.Client.Models;
using ZenlaNia.Core.Essentials.Shared.Services;

namespace ZenlaNia.Core.Essentials.Client.Services;

public class DefaultCultureProvider : ICultureProvider
{
    #region Fields

    private readonly NumberFormatInfo _formatInfo;
    private readonly DateTimeFormatInfo _dateTimeFormatInfo;
    private readonly CultureProviderOptions _cultureProviderOptions;

    #endregion

    #region Constructors

    public DefaultCultureProvider(
        IConfiguration configuration)
    {
        _cultureProviderOptions = new CultureProviderOptions();

        configuration
            .GetSection(typeof(DefaultCultureProvider).FullName)
                .Bind(_cultureProviderOptions);

        var cultureInfo = Thread.CurrentThread.CurrentCulture;

        // Cloning gives writable copies, so setting the symbol leaves the thread culture
        // unchanged. Culture changes made after construction are not seen.
        _formatInfo = (NumberFormatInfo)cultureInfo.NumberFormat.Clone();
        _dateTimeFormatInfo = (DateTimeFormatInfo)cultureInfo.DateTimeFormat.Clone();

        _formatInfo.CurrencySymbol = "$";
    }

    #endregion

    #region Methods

    public string FormatCurrency(decimal amount) =>
        string.Format(_formatInfo, "{0:C}", amount);

    public string FormatDate(DateTimeOffset date, string format)
    {
        // Matching is exact and case-sensitive, and the first matching override is used.
        var dateFormat = _cultureProviderOptions.DateFormatOverrides.FirstOrDefault(d => d.Format.Equals(format));

        if (dateFormat is not null)
            return date.ToString(dateFormat.Override, _dateTimeFormatInfo);

        return date.ToString(format, _dateTimeFormatInfo);
    }

    public string FormatOffSetDateToLocal(DateTimeOffset date, string format = "F")
    {
        var dateFormat = _cultureProviderOptions.DateFormatOverrides.FirstOrDefault(d => d.Format.Equals(format));

        // Unlike FormatDate, this converts to the machine's local time and formats with the
        // current culture rather than the cloned format info.
        if (dateFormat is not null)
            return date.ToLocalTime().ToString(dateFormat.Override);

        return date.ToLocalTime().ToString(format);
    }

    public string FormatRelativeDateTime(DateTime date) =>
        date.Humanize();

    #endregion
}
