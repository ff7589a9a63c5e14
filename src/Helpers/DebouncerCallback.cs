/*
 * Wraps an async callback so it runs only with the last value given to Invoke, once no newer value
 * has arrived within the debounce time.
 */
using Microsoft.AspNetCore.Components;

namespace ZenlaNia.Core.Essentials.Client.Helpers;

public class DebouncerCallback<T>
{
	private readonly Debouncer<T> _debouncer;

	public DebouncerCallback(Func<T, Task> callback, int debouncerTimer = DebouncerExtensions.DefaultDebouncerTimer)
	{
		_debouncer = new Debouncer<T>(debouncerTimer) {ValueUpdated = new EventCallbackFactory().Create<T>(this, (T value) => callback(value))};
	}

	public void Invoke(T value)
	{
		_debouncer.Value = value;
	}
}
