/*
 * Renders one field's messages from the cascaded error merger. It subscribes to ErrorsShown when
 * initialized and re-renders each time the event fires. It unsubscribes on dispose. Without a
 * cascaded merger it renders nothing and never subscribes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm.Validators;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm;

/// <summary>
/// Shows the cascaded MagicFormErrorMerger's errors for one field, below it.
/// </summary>
public class MagicFormFieldErrors : ComponentBase, IDisposable
{
    [CascadingParameter] private MagicFormErrorMerger? MagicFormErrorMerger { get; set; }

    [Parameter] public string FieldKey { get; set; } = "";

    protected override void OnInitialized()
    {
        if (MagicFormErrorMerger is not null)
            MagicFormErrorMerger.ErrorsShown += Refresh;
    }

    /// <summary>
    /// The event may fire outside the renderer's context, so StateHasChanged goes through
    /// InvokeAsync.
    /// </summary>
    private void Refresh() => InvokeAsync(StateHasChanged);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var errors = MagicFormErrorMerger?.ErrorsFor(FieldKey).ToList() ?? new();
        // No element is rendered without errors, so the error id exists only while the field has
        // errors.
        if (!errors.Any())
            return;

        builder.OpenElement(0, "div");
        // This id equals the Id the merger gives each error item, so a scroll to the first error
        // finds this element.
        builder.AddAttribute(1, "id", MagicFormValidationMap.ErrorElementId(FieldKey));
        builder.AddAttribute(2, "class", "mud-input-helper-text mud-input-error px-2 pb-2");
        foreach (var error in errors)
        {
            builder.OpenElement(3, "div");
            builder.AddContent(4, error);
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    public void Dispose()
    {
        if (MagicFormErrorMerger is not null)
            MagicFormErrorMerger.ErrorsShown -= Refresh;
    }
}
