/*
 * Wraps ChildContent in a MudBlazor card holding a single card content section, which gives
 * managed pages a shared card frame; a null ChildContent leaves the card empty.
 */
#pragma warning disable BL0005

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace ZenlaNia.Core.Essentials.Client.Components;

public class ManagePageContent : ComponentBase
{
	[Parameter]
	public RenderFragment ChildContent { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudCard>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment) (cardBuilder =>
		{
			cardBuilder.OpenComponent<MudCardContent>(2);
			cardBuilder.AddAttribute(3, "ChildContent", (RenderFragment) (contentBuilder =>
			{
				contentBuilder.AddContent(4, ChildContent);
			}));
			cardBuilder.CloseComponent();
		}));
		builder.CloseComponent();
	}
}
