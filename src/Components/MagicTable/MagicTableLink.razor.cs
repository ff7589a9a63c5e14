/*
 * Wraps its child content in a MudLink that points to Href and is always underlined.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicTable
{
    public class MagicTableLink : ComponentBase
    {
        [Parameter] public string Href { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudLink>(0);
            builder.AddAttribute(1, "Href", Href);
            builder.AddAttribute(2, "Underline", Underline.Always);
            // The child content goes inside the link's own ChildContent, so any markup given
            // becomes the link text.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(linkContent => linkContent.AddContent(4, ChildContent)));
            builder.CloseComponent();
        }
    }
}
