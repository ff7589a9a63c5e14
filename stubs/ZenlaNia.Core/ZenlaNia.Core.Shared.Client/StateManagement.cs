// Stands in for the maker's ZenlaNia.Core.Shared.Client package, which no registry serves.
using Blazored.LocalStorage;

namespace ZenlaNia.Core.Shared.Client.StateManagement;

public interface IStateMonitor
{
    bool IsLoading { get; }
    bool IsInitialized { get; }
}

/// <summary>
/// Loading while any task it runs is in flight; initialized once the first of them has ended.
/// </summary>
public class ActivityMonitor : IStateMonitor
{
    private int _running;

    public bool IsLoading => _running > 0;
    public bool IsInitialized { get; private set; }

    public async Task RunTask(Task task)
    {
        Interlocked.Increment(ref _running);
        try
        {
            await task;
        }
        finally
        {
            Interlocked.Decrement(ref _running);
            IsInitialized = true;
        }
    }

    public async Task<T> RunTask<T>(Task<T> task)
    {
        await RunTask((Task)task);
        return await task;
    }
}

/// <summary>
/// Holds one value and tells its listeners when it is set.
/// </summary>
public class State<T>
{
    private T? _item;

    public event Action? Changed;

    public T? GetItem() => _item;

    public void SetItem(T? item)
    {
        _item = item;
        Changed?.Invoke();
    }
}

public interface IAuthState
{
    State<string> Token { get; }
}

/// <summary>
/// Keeps the sign-in token in the browser's local storage, so a reload finds it.
/// </summary>
public class AuthState : IAuthState
{
    private const string TokenKey = "authToken";

    public AuthState(ISyncLocalStorageService localStorage)
    {
        Token.SetItem(localStorage.GetItemAsString(TokenKey));
        Token.Changed += () =>
        {
            var token = Token.GetItem();
            if (string.IsNullOrEmpty(token))
                localStorage.RemoveItem(TokenKey);
            else
                localStorage.SetItemAsString(TokenKey, token);
        };
    }

    public State<string> Token { get; } = new();
}
