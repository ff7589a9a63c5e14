using System.Timers;
using Microsoft.AspNetCore.Components;
using Timer = System.Timers.Timer;

namespace ZenlaNia.Core.Essentials.Client.Helpers;

/// <summary>
/// Raises ValueUpdated once the value has stayed unchanged for the debounce time, in milliseconds.
/// </summary>
public class Debouncer<T>
{
	private readonly int _debounceTime;
	private T? _value;
	private Timer? _timer;

	public Debouncer(int debounceTime = DebouncerExtensions.DefaultDebouncerTimer)
	{
		_debounceTime = debounceTime;
	}

	public T? Value
	{
		get => _value;

		set
		{
			lock (this)
			{
				_value = value;
				// Every set discards the pending timer, so only the last value in a burst is reported.
				UnsetTimer();
				SetTimer();
			}
		}
	}

	public EventCallback<T> ValueUpdated;


	private void UnsetTimer()
	{
		if (_timer != null)
		{
			_timer.Enabled =  false;
			_timer.Elapsed -= TimerTicked;
			_timer.Dispose();
			_timer = null;
		}
	}

	private void SetTimer()
	{
		_timer         =  new Timer(_debounceTime);
		_timer.Elapsed += TimerTicked;
		_timer.Enabled =  true;
		_timer.Start();
	}

	private void TimerTicked(object? sender, EventArgs e)
	{
		// A fired timer is disposed at once, so each value is reported a single time. It runs on a
		// timer thread; a timer that a later set already discarded reports nothing.
		T? value;
		lock (this)
		{
			if (sender != _timer)
				return;

			UnsetTimer();
			value = _value;
		}
		ValueUpdated.InvokeAsync(value!);
	}
}
