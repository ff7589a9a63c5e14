// Stands in for the maker's ZenlaNia.Core.Shared package, which no registry serves.
namespace ZenlaNia.Core.Shared.ApiClient;

/// <summary>
/// Counts the API calls in flight across the app.
/// </summary>
public static class GlobalAsyncHandler
{
    private static int _tasks;

    /// <summary>
    /// Raised with true when the count leaves 0 and with false when it returns to 0.
    /// </summary>
    public static event EventHandler<bool>? TasksChanged;

    public static void AsyncStart()
    {
        if (Interlocked.Increment(ref _tasks) == 1)
            TasksChanged?.Invoke(null, true);
    }

    public static void AsyncEnd()
    {
        if (Interlocked.Decrement(ref _tasks) == 0)
            TasksChanged?.Invoke(null, false);
    }
}
