/*
 * Chooses which of three fragments to render from the IStateMonitor passed in: Initializing or
 * Loading while the monitor is missing or loading, and Loaded otherwise.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ZenlaNia.Core.Shared.Client.StateManagement;

namespace ZenlaNia.Core.Essentials.Client.Components;

/// <summary>
/// Component to allow for view state management.
/// </summary>
public class ActivityStatusView : ComponentBase
{
	[Parameter]
	public IStateMonitor Monitor
	{
		get => _activityMonitor;
		set { _activityMonitor = value; }
	}

	[Parameter]
	public RenderFragment Loading { get; set; }

	[Parameter]
	public RenderFragment Loaded { get; set; }

	[Parameter]
	public RenderFragment Initializing { get; set; }

	/// <summary>
	/// Set true to never re-render to 'Loading' if activity monitor processing resumes
	/// </summary>
	[Parameter]
	public bool SuppressReloadingState { get; set; }

	private IStateMonitor _activityMonitor;
	private bool          _hasLoaded;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (Monitor == null || Monitor.IsLoading)
		{
			// _hasLoaded is only set when SuppressReloadingState is on, so once Loaded has
			// rendered, a later loading state skips this block and keeps rendering Loaded.
			if (!_hasLoaded)
			{
				var showInitializing = Initializing != null;

				// A null monitor counts as not initialized, so Initializing wins over Loading
				// whenever that fragment is supplied.
				if (Monitor?.IsInitialized != true && showInitializing)
				{
					builder.AddContent(0, Initializing);
					return;
				}
				builder.AddContent(0, Loading);
				return;
			}
		}

		if (SuppressReloadingState)
			_hasLoaded = true;

		builder.AddContent(0, Loaded);
	}
}
