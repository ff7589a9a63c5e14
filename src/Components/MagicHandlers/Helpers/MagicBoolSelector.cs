using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers
{

    /// <summary>
    /// Drop-down with exactly two items, True and False, bound two-way through Value and
    /// ValueChanged.
    /// </summary>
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

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudSelect<bool>>(0);
            __builder.AddAttribute(1, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Value));
            // Changes are forwarded to the parent unchanged, and Value is not updated here. The
            // parent must pass the new value back down or the selection reverts on the next
            // render.
            __builder.AddAttribute<bool>(2, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<bool>>(EventCallback.Factory.Create<bool>(this, (Func<bool, Task>)(v =>
            {
                return ValueChanged.InvokeAsync(v);
            }))));
            __builder.AddAttribute(3, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(Label));
            // Immediate is always on, so the parent is notified as soon as the choice changes.
            __builder.AddAttribute(4, "Immediate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder.AddAttribute(5, "ReadOnly", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(ReadOnly));
            __builder.AddAttribute(6, "Required", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Required));
            // Read-only fields use the filled variant, so they look different from editable ones,
            // which are outlined.
            __builder.AddAttribute(7, "Variant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(ReadOnly ? Variant.Filled : Variant.Outlined));
            // Helper text appears only when read-only. Otherwise an empty string is passed, not
            // null.
            __builder.AddAttribute(8, "HelperText", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(ReadOnly ? "You cannot edit this field" : ""));

            //Drop Down values
            __builder.AddAttribute(9, "ChildContent", (RenderFragment)((__builder2) =>
            {
                // Sequence numbers 10 to 18 are fixed, so the True item always comes before the
                // False item.
                __builder2.OpenComponent<MudSelectItem<bool>>(10);
                __builder2.AddAttribute(11, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.AddAttribute(12, "ChildContent", (RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(13, "True");
                }
                ));
                __builder2.CloseComponent();
                // Whitespace markup between the two items. It has no effect on the selected value.
                __builder2.AddMarkupContent(14, "\r\n    ");
                __builder2.OpenComponent<MudSelectItem<bool>>(15);
                __builder2.AddAttribute(16, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                __builder2.AddAttribute(17, "ChildContent", (RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(18, "False");
                }
                ));
                __builder2.CloseComponent();
            }
            ));

            __builder.CloseComponent();
        }
    }
}
