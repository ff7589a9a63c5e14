using ZenlaNia.Core.Essentials.Client.Models;

namespace ZenlaNia.Core.Essentials.Client.Helpers
{
    public static class DebouncerExtensions
    {
        /// <summary>
        /// Delay in milliseconds, presumably for debounced input.
        /// </summary>
        public const int DefaultDebouncerTimer = 250;
    }
}
