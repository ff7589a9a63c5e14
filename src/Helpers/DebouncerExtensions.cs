using ZenlaNia.Core.Essentials.Client.Models;

namespace ZenlaNia.Core.Essentials.Client.Helpers
{
    public static class DebouncerExtensions
    {
        /// <summary>
        /// The debouncers' default delay, in milliseconds.
        /// </summary>
        public const int DefaultDebouncerTimer = 250;
    }
}
