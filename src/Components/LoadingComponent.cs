/*
 * Shows a page overlay while the static GlobalAsyncHandler reports running tasks. In development
 * the component renders its own debug panel, which shows a spinner while processing and then a
 * five-second countdown with a Dismiss button. Outside development it renders ChildContent for as
 * long as processing is reported. The one-second timer, the event handler and the dismiss button
 * share _showOverlay, _isProcessing and _duration. The subscription made in OnInitialized must be
 * removed in Dispose.
 */
#pragma warning disable BL0005

using System.Timers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Timer = System.Timers.Timer;

namespace ZenlaNia.Core.Essentials.Client.Components;

public class LoadingComponent : ComponentBase, IDisposable
{
	private const string CssScope = "b-qk03r2ym82";

	private bool  _showOverlay;
	private bool  _isProcessing;
	/// <summary>
	/// Seconds left before the debug overlay hides itself; reset to 5 each time processing ends in
	/// development.
	/// </summary>
	private int   _duration = 5;
	private Timer? _timer;

	[Parameter]
	public RenderFragment? ChildContent { get; set; }

	[Inject]
	private IWebAssemblyHostEnvironment _hostEnvironment { get; set; }

	/// <summary>
	/// The host environment decides between the debug panel and ChildContent.
	/// </summary>
	public bool _debugging => _hostEnvironment.IsDevelopment();

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Nothing is rendered at all while the overlay is hidden.
		if (_showOverlay)
		{
			if (_debugging)
			{
				builder.OpenElement(0, "div");
				builder.AddAttribute(1, "class", "overlay__background");
				builder.AddAttribute(2, CssScope);

				builder.OpenElement(3, "div");
				builder.AddAttribute(4, "class", "overlay__position");
				builder.AddAttribute(5, CssScope);

				builder.OpenElement(6, "div");
				builder.AddAttribute(7, "class", "p-4 rounded-3 bg-dark d-flex flex-column align-items-center justify-content-center");
				builder.AddAttribute(8, CssScope);

				builder.AddMarkupContent(9, "<h3 class=\"text-danger pb-2\" b-qk03r2ym82>GLOBAL LOADING OVERLAY</h3>\r\n                    ");
				builder.AddMarkupContent(10, "<span class=\"text-white text-center\" b-qk03r2ym82>To avoid seeing this overlay, implement a localised Activity monitor.</span>");

				if (_isProcessing)
				{
					builder.AddMarkupContent(11, "<div class=\"text-white d-flex justify-content-center align-items-center mt-2\" b-qk03r2ym82><span b-qk03r2ym82>Processing...</span>\r\n                            <div class=\"spinner-border spinner-grow-sm ms-2\" role=\"status\" b-qk03r2ym82><span class=\"visually-hidden\" b-qk03r2ym82>Loading...</span></div></div>");
				}
				else
				{
					builder.OpenElement(12, "div");
					builder.AddAttribute(13, "class", "d-flex flex-column gap-2 text-white mt-2");
					builder.AddAttribute(14, CssScope);

					builder.OpenElement(15, "span");
					builder.AddAttribute(16, "class", "mb-2");
					builder.AddAttribute(17, CssScope);
					builder.AddContent(18, "Dismissing in ");
					builder.AddContent(19, _duration);
					builder.CloseElement();

					builder.AddMarkupContent(20, "\r\n                            ");

					builder.OpenElement(21, "button");
					builder.AddAttribute(22, "onclick", (Action) DismissOverlay);
					builder.AddAttribute(23, "class", "btn btn-primary");
					builder.AddAttribute(24, CssScope);
					builder.AddContent(25, "Dismiss");
					builder.CloseElement();

					builder.CloseElement();
				}

				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
				return;
			}

			builder.AddContent(26, ChildContent);
		}
	}

	/// <summary>
	/// Starting from 5, the ticks show 4, 3, 2, 1 and 0, and the sixth tick stops the timer and
	/// hides the overlay, about six seconds after processing ended.
	/// </summary>
	private void TimerEvent(object? sender, EventArgs e)
	{
		if (_duration == 0)
		{
			_timer!.Stop();
			_showOverlay  = false;
			_isProcessing = false;
			StateHasChanged();
		}
		else if (_duration > 0)
		{
			_duration--;
			StateHasChanged();
		}
	}

	protected override void OnInitialized()
	{
		_timer          =  new Timer();
		_timer.Interval =  1000;
		_timer.Elapsed  += TimerEvent;

		// A static event subscription, ended in Dispose.
		ZenlaNia.Core.Shared.ApiClient.GlobalAsyncHandler.TasksChanged += GlobalAsyncHandlerOnTasksChanged;

		base.OnInitialized();
	}

	public void Dispose()
	{
		// Removing the handler matters because a static event would otherwise keep calling a
		// disposed component.
		ZenlaNia.Core.Shared.ApiClient.GlobalAsyncHandler.TasksChanged -= GlobalAsyncHandlerOnTasksChanged;
		_timer?.Dispose();
	}

	private void DismissOverlay()
	{
		_showOverlay  =  false;
		_isProcessing =  false;
		_timer!.Stop();
		StateHasChanged();
	}

	/// <summary>
	/// Both branches wait 400 ms only when processing starts. In development, the overlay appears
	/// after the wait only if no "not processing" event has cleared _isProcessing meanwhile, so
	/// requests shorter than 400 ms never show it.
	/// </summary>
	private async void GlobalAsyncHandlerOnTasksChanged(object? sender, bool processing)
	{
		if (_debugging)
		{
			_isProcessing =  processing;

			if (processing)
				//Short sleep to avoid screen flash for fast moving requests
				await Task.Delay(400);

			if (_isProcessing)
				_showOverlay = true;
			else
			{
				_duration = 5;
				// Stopping before starting restarts the interval, so the first decrement comes a
				// full second after processing ends.
				_timer!.Stop();
				_timer.Start();
			}

			StateHasChanged();
		}
		else
		{
			// The flag is set before the wait, but the re-render that shows it is only requested
			// after 400 ms.
			_showOverlay = processing;
			if (processing)
				//Short sleep to avoid screen flash for fast moving requests
				await Task.Delay(400);

			StateHasChanged();
		}
	}
}
