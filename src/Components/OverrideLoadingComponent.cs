/*
 * Renders LoadingComponent only when the JS runtime runs in-process, as in WebAssembly, and
 * renders nothing otherwise. It passes on either its own ChildContent or a default spinner
 * overlay.
 */
#pragma warning disable BL0005

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace ZenlaNia.Core.Essentials.Client.Components;

public class OverrideLoadingComponent : ComponentBase
{
	[Parameter]
	public RenderFragment? ChildContent { get; set; } = default!;

	[Inject]
	private IJSRuntime _jsRuntime { get; set; }

	private bool _isClient => _jsRuntime is IJSInProcessRuntime;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (_isClient)
		{
			builder.OpenComponent<LoadingComponent>(0);
			builder.AddAttribute(1, "ChildContent", (RenderFragment) (loadingBuilder =>
			{
				if (ChildContent == null)
				{
					// LoadingComponent shows this default markup only outside development, where
					// it renders ChildContent instead of its debug panel.
					loadingBuilder.AddMarkupContent(2, "<div class=\"overlay__background\" b-ua5icfyb5a><div class=\"overlay__position\" b-ua5icfyb5a><div class=\"spinner-border\" role=\"status\" b-ua5icfyb5a><span class=\"visually-hidden\" b-ua5icfyb5a>Loading...</span></div></div></div>");
					return;
				}

				loadingBuilder.AddContent(3, ChildContent);
			}));
			builder.CloseComponent();
		}
	}
}
