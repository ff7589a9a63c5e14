/*
 * Checks that a debouncer with a 50 ms delay, given three values in quick succession, calls its
 * callback once, with the last value.
 */
using Xunit;
using ZenlaNia.Core.Essentials.Client.Helpers;

namespace ZenlaNia.Core.Essentials.Client.Tests;

public class DebouncerTests
{
    [Fact]
    public async Task Reports_only_the_last_value_of_a_burst()
    {
        var reported = new List<string>();
        var done = new TaskCompletionSource();
        var debouncer = new DebouncerCallback<string>(value =>
        {
            reported.Add(value);
            done.TrySetResult();
            return Task.CompletedTask;
        }, 50);

        debouncer.Invoke("a");
        debouncer.Invoke("ab");
        debouncer.Invoke("abc");
        await done.Task.WaitAsync(TimeSpan.FromSeconds(5));
        // Waits past the delay again, so any late second callback would show up in reported.
        await Task.Delay(150);

        Assert.Equal(new[] { "abc" }, reported);
    }
}
