/*
 * Renders a filled primary submit MudButton. While Submitting is true, the button is disabled and
 * a small indeterminate spinner shows before ButtonText.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm;

/// <summary>
/// A submit button that spins, and takes no clicks, while its form is submitting.
/// </summary>
public class SpinnerButton : ComponentBase
{
    [Parameter] public bool Submitting { get; set; }
    [Parameter] public string ButtonText { get; set; } = "";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddAttribute(1, "ButtonType", ButtonType.Submit);
        builder.AddAttribute(2, "Variant", Variant.Filled);
        builder.AddAttribute(3, "Color", Color.Primary);
        // Disabling the button blocks repeat submits. The parent must set Submitting back to
        // false, or the button stays locked.
        builder.AddAttribute(4, "Disabled", Submitting);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            // The fragment is rebuilt on each render, so the spinner appears and disappears as
            // Submitting changes.
            if (Submitting)
            {
                content.OpenComponent<MudProgressCircular>(6);
                content.AddAttribute(7, "Indeterminate", true);
                content.AddAttribute(8, "Size", Size.Small);
                content.AddAttribute(9, "Class", "mr-2");
                content.CloseComponent();
            }
            content.AddContent(10, ButtonText);
        }));
        builder.CloseComponent();
    }
}
