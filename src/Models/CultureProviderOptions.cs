/*
 * Options holding a list of date format overrides, each pairing a Format with its Override; the
 * list starts empty.
 */
namespace ZenlaNia.Core.Essentials.Client.Models;

public class CultureProviderOptions
{
	public IList<DateFormatOverride> DateFormatOverrides { get; set; } = new List<DateFormatOverride>();
}

public class DateFormatOverride
{
	public string? Format { get; set; }
	public string? Override { get; set; }
}
