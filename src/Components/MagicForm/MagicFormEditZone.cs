using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm;

/// <summary>
/// Renders one EditForm holding the given fields; nothing at all is rendered when Fields is empty.
/// </summary>
public class MagicFormEditZone<TItem> : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (Fields.Any())
        {
            __builder.OpenComponent<EditForm>(0);
            __builder.AddAttribute(1, "EditContext", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.Forms.EditContext>(EditContext));
            __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder2) => {
                __builder2.OpenComponent<DataAnnotationsValidator>(3);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(4, "\r\n        ");
                __builder2.OpenElement(5, "div");
                __builder2.AddAttribute(6, "style", "color: #f44336; font-weight: 500");
                __builder2.OpenComponent<ValidationSummary>(7);
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(8, "\r\n        ");
                __builder2.OpenElement(9, "div");
                __builder2.AddAttribute(10, "style", "display: flex; flex-wrap: wrap;");
                foreach (var field in Fields)
                {
                    __builder2.OpenElement(11, "div");
                    // Every field needs a SizeHint, otherwise rendering throws.
                    __builder2.AddAttribute(12, "style", GetDimensionsFromSizeHint(field.SizeHint));
                    if(field.ChildContent is not null)
                    {
                        // Custom child content takes priority over any registered field handler.
                        __builder2.AddContent(13, field.ChildContent?.Invoke(Data));
                    }
                    else
                    {
                        // The first registered handler that accepts the field's source wins, so
                        // registration order matters when several handlers match.
                        var handler = FieldHandlers.FirstOrDefault(p => p.CanRender(field.Source));
                        if (handler is not null)
                        {
                            // Every edit through a handler marks the parent form as having unsaved
                            // changes and re-renders.
                            __builder2.AddContent(14, handler.GetRenderFragment(field, Data!, () => field.GetValue(), (v) =>
                            {
                                field.SetValue(v);
                                SetUnsavedChanges();
                                StateHasChanged();
                            }));
                            
                        }
                        else
                        {
                            // A field with no matching handler shows a message in the form instead
                            // of throwing.
                            __builder2.OpenElement(15, "p");
                            __builder2.AddContent(16, "No field editor handler registered for property: ");
                            __builder2.AddContent(17, field.Key);
                            __builder2.AddContent(18, " of type: ");
                            __builder2.AddContent(19, field.Type);
                            __builder2.AddContent(20, " on object ");
                            __builder2.AddContent(21, Data!.GetType());
                            __builder2.CloseElement();
                        }
                    }
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
        }
    }

    [Parameter] public TItem? Data { get; set; }

    [Parameter] public IEnumerable<Field<TItem>> Fields { get; set; } = null!;

    [Parameter] public EditContext? EditContext { get; set; }

    [CascadingParameter] public MagicFormBase<TItem> Form { get; set; } = null!;

    [Inject]
    private IEnumerable<IMagicFieldHandler> FieldHandlers { get; set; } = null!;

    private string GetDimensionsFromSizeHint(FieldSizeHint? sizeHint)
    {
        if (sizeHint is null)
        {
            throw new Exception("MagicForm Field components must have size hints");
        }

        string additionalSpecs = "flex-grow: 1; padding: 0px 5px 5px; ";
        //always divide 100% by the amount of columns you would like to respectivly have. 
        if (sizeHint == FieldSizeHint.Tiny) return $"{additionalSpecs}width: 25%;";
        if (sizeHint == FieldSizeHint.Small) return $"{additionalSpecs}width: 50%;";
        if (sizeHint == FieldSizeHint.Default || sizeHint == FieldSizeHint.Large) return $"{additionalSpecs}width: 100%;";
            
        return "width: 100%;";
    }

    private void SetUnsavedChanges()
    {
        Form.SetUnsavedChanges(true);
    }
}
