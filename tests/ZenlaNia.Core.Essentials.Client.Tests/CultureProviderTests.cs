/*
 * Checks a culture provider built from an in-memory configuration: currency formatting, a
 * date-format override keyed on the exact format string, conversion of offset dates to local time,
 * and relative time text. Provider() sets the thread's current culture to en-GB before it builds
 * the provider, so each expected value is computed against that culture.
 */
using System.Globalization;
using Microsoft.Extensions.Configuration;
using Xunit;
using ZenlaNia.Core.Essentials.Client.Services;

namespace ZenlaNia.Core.Essentials.Client.Tests;

public class CultureProviderTests
{
    /// <summary>
    /// Configuration key prefix whose :0: segment makes Format and Override the first entry of an
    /// indexed list, pairing the standard format d with yyyy-MM-dd.
    /// </summary>
    private const string Section = "ZenlaNia.Core.Essentials.Client.Services.DefaultCultureProvider:DateFormatOverrides:0:";

    private static DefaultCultureProvider Provider()
    {
        CultureInfo.CurrentCulture = new CultureInfo("en-GB");
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            [Section + "Format"] = "d",
            [Section + "Override"] = "yyyy-MM-dd"
        }).Build();
        return new DefaultCultureProvider(configuration);
    }

    [Fact]
    public void Formats_currency_with_a_dollar_sign_in_the_current_culture()
    {
        Assert.Equal("$1,234.50", Provider().FormatCurrency(1234.5m));
        // The result has a dollar sign while the culture's own symbol is still £, so the provider
        // does not take the symbol from CurrentCulture.
        Assert.Equal("£", CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol);
    }

    [Fact]
    public void Applies_a_date_override_only_on_an_exact_format_match()
    {
        var provider = Provider();
        var date = new DateTimeOffset(2024, 5, 3, 14, 30, 0, TimeSpan.Zero);

        Assert.Equal("2024-05-03", provider.FormatDate(date, "d"));
        // D has no override entry, so it falls back to the en-GB long date.
        Assert.Equal(date.ToString("D", new CultureInfo("en-GB")), provider.FormatDate(date, "D"));
        Assert.Equal(date.ToLocalTime().ToString("yyyy-MM-dd"), provider.FormatOffSetDateToLocal(date, "d"));
        Assert.Equal(date.ToLocalTime().ToString("HH:mm"), provider.FormatOffSetDateToLocal(date, "HH:mm"));
    }

    [Fact]
    public void Formats_relative_time()
    {
        Assert.Equal("2 hours ago", Provider().FormatRelativeDateTime(DateTime.UtcNow.AddHours(-2)));
    }
}
