/*
 * Renders a MudBlazor drop-down with exactly two items, True and False, bound to a bool parameter.
 * The component keeps no state of its own, so the shown choice comes from the parent's Value and
 * each pick is passed straight back through ValueChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers
{

    public class MagicBoolSelector : ComponentBase
    {
        [Parameter]
        public bool Value { get; set; }
        [Parameter]
        public EventCallback<bool> ValueChanged { get; set; }
        [Parameter]
        public string? Label { get; set; }
        [Parameter]
        public bool ReadOnly { get; set; }
        [Parameter]
        public bool Required { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSelect<bool>>(0);
            builder.AddAttribute(1, "Value", Value);
            // Creating the callback with this as receiver lets Blazor re-render this component
            // after the parent handles the new value, so the select shows the value the parent
            // passes back.
            builder.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<bool>(this, v =>
            {
                return ValueChanged.InvokeAsync(v);
            }));
            builder.AddAttribute(3, "Label", Label);
            builder.AddAttribute(4, "Immediate", true);
            builder.AddAttribute(5, "ReadOnly", ReadOnly);
            builder.AddAttribute(6, "Required", Required);
            // Read-only mode swaps the outline for a filled look and shows a hint; otherwise the
            // helper text is empty.
            builder.AddAttribute(7, "Variant", ReadOnly ? Variant.Filled : Variant.Outlined);
            builder.AddAttribute(8, "HelperText", ReadOnly ? "You cannot edit this field" : "");

            //Drop Down values
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(itemsBuilder =>
            {
                // Sequence numbers are fixed constants per position so that Blazor's diff can
                // match the two items across renders.
                itemsBuilder.OpenComponent<MudSelectItem<bool>>(10);
                itemsBuilder.AddAttribute(11, "Value", true);
                itemsBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(13, "True");
                }
                ));
                itemsBuilder.CloseComponent();
                itemsBuilder.AddMarkupContent(14, "\r\n    ");
                itemsBuilder.OpenComponent<MudSelectItem<bool>>(15);
                itemsBuilder.AddAttribute(16, "Value", false);
                itemsBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(18, "False");
                }
                ));
                itemsBuilder.CloseComponent();
            }
            ));

            builder.CloseComponent();
        }
    }
}
