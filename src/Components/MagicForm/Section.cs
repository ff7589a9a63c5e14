/*
 * Declares a titled group of fields inside the enclosing form. On initialization it checks that a
 * cascaded MagicFormBase exists and that both Title and Show are set, then registers itself
 * through AddSection. Show lists field keys separated by commas.
 */
using Microsoft.AspNetCore.Components;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm;

public class Section<TItem> : ComponentBase
{
    [Parameter]
    public string? Title { get; set; }

    [Parameter]
    public string? Show { get; set; }

    [Parameter]
    public RenderFragment<TItem>? ChildContent { get; set; }

    [CascadingParameter]
    private MagicFormBase<TItem> Parent { get; set; } = null!;

    protected override void OnInitialized()
    {
        if (Parent is null)
            throw new ArgumentNullException("Parent", "Section must exist within a MagicForm");
        
        if(Title is null || Show is null)
            throw new ArgumentNullException("The 'Title' and 'Show' fields within Section elements");

        Parent.AddSection(this);

        base.OnInitialized();
    }
}
