/*
 * Lays out a page header row with the Title and Subtitle stacked on the left and ChildContent on
 * the right. The title uses h4 typography and the subtitle uses button typography.
 */
#pragma warning disable BL0005

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace ZenlaNia.Core.Essentials.Client.Components;

public class ManagePageHeader : ComponentBase
{
	[Parameter]
	public string Title { get; set; }

	[Parameter]
	public string Subtitle { get; set; }

	[Parameter]
	public RenderFragment ChildContent { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		// justify-space-between pushes the text block and ChildContent to opposite ends, and the
		// two align classes both centre them vertically.
		builder.AddAttribute(1, "class", "d-flex justify-space-between align-center align-items-center mb-4");

		builder.OpenElement(2, "div");

		builder.OpenComponent<MudText>(3);
		builder.AddAttribute(4, "Typo", Typo.h4);
		builder.AddAttribute(5, "ChildContent", (RenderFragment) (titleBuilder =>
		{
			titleBuilder.AddContent(6, Title);
		}));
		builder.CloseComponent();

		// The whitespace text between the title and subtitle components keeps inline spacing
		// between them.
		builder.AddMarkupContent(7, "\r\n\t\t");

		builder.OpenComponent<MudText>(8);
		builder.AddAttribute(9, "Typo", Typo.button);
		builder.AddAttribute(10, "ChildContent", (RenderFragment) (subtitleBuilder =>
		{
			subtitleBuilder.AddContent(11, Subtitle);
		}));
		builder.CloseComponent();

		builder.CloseElement();

		builder.AddMarkupContent(12, "\r\n    ");

		builder.OpenElement(13, "div");
		builder.AddContent(14, ChildContent);
		builder.CloseElement();

		builder.CloseElement();
	}
}
