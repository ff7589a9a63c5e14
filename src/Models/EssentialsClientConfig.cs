/*
 * Client settings with a single optional ContentHost value, which is null when unset.
 */
namespace ZenlaNia.Core.Essentials.Client.Models;

public class EssentialsClientConfig
{
	public string? ContentHost { get; set; }
}
