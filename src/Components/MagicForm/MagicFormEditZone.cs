/*
 * Renders a set of form fields inside an EditForm that is bound to the supplied EditContext. Above
 * the fields it shows data-annotation validation and a summary, and the fields sit in a wrapping
 * flex row. Each field gets a div whose width comes from its SizeHint. The editor is the field's
 * own ChildContent if it has one; otherwise it is the first injected IMagicFieldHandler whose
 * CanRender accepts the field's Source; failing both, a message names the key, type and object
 * type. Edits made through a handler go to the field's SetValue, then mark the cascaded form as
 * having unsaved changes and re-render.
 */
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm;

public class MagicFormEditZone<TItem> : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // An empty field list renders nothing at all, so a section that matches no fields leaves
        // no empty form behind.
        if (Fields.Any())
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "EditContext", EditContext);
            // The EditContext argument passed in is not used; fields read Data and write through
            // their own delegates.
            builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => {
                formBuilder.OpenComponent<DataAnnotationsValidator>(3);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(4, "\r\n        ");
                formBuilder.OpenElement(5, "div");
                formBuilder.AddAttribute(6, "style", "color: #f44336; font-weight: 500");
                formBuilder.OpenComponent<ValidationSummary>(7);
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(8, "\r\n        ");
                formBuilder.OpenElement(9, "div");
                // Wrapping lets the sized divs flow into rows; for example, two Small fields at
                // 50% share one row, and four Tiny fields at 25% share one row.
                formBuilder.AddAttribute(10, "style", "display: flex; flex-wrap: wrap;");
                foreach (var field in Fields)
                {
                    formBuilder.OpenElement(11, "div");
                    formBuilder.AddAttribute(12, "style", GetDimensionsFromSizeHint(field.SizeHint));
                    // Content that the field supplies itself takes precedence over any handler and
                    // is given the current Data.
                    if(field.ChildContent is not null)
                    {
                        formBuilder.AddContent(13, field.ChildContent(Data));
                    }
                    else
                    {
                        // When several injected handlers accept the same Source, the one that
                        // comes first in the injected sequence wins.
                        var handler = FieldHandlers.FirstOrDefault(p => p.CanRender(field.Source));
                        if (handler is not null)
                        {
                            // The getter is a lambda, so the handler reads the field's current
                            // value each time it asks rather than a value captured at render time.
                            formBuilder.AddContent(14, handler.GetRenderFragment(field, Data!, () => field.GetValue(), (v) =>
                            {
                                field.SetValue(v);
                                // Flags the parent form as dirty; StateHasChanged here re-renders
                                // this zone so it shows the new value.
                                SetUnsavedChanges();
                                StateHasChanged();
                            }));
                            
                        }
                        else
                        {
                            formBuilder.OpenElement(15, "p");
                            formBuilder.AddContent(16, "No field editor handler registered for property: ");
                            formBuilder.AddContent(17, field.Key);
                            formBuilder.AddContent(18, " of type: ");
                            formBuilder.AddContent(19, field.Type);
                            formBuilder.AddContent(20, " on object ");
                            formBuilder.AddContent(21, Data!.GetType());
                            formBuilder.CloseElement();
                        }
                    }
                    formBuilder.CloseElement();
                }
                formBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
    }

    [Parameter] public TItem? Data { get; set; }

    /// <summary>
    /// Enumerated once by Any and again by the loop, so a lazy query passed in here runs twice per
    /// render.
    /// </summary>
    [Parameter] public IEnumerable<Field<TItem>> Fields { get; set; } = null!;

    [Parameter] public EditContext? EditContext { get; set; }

    /// <summary>
    /// Supplied by the form's CascadingValue and needed only to flag unsaved changes.
    /// </summary>
    [CascadingParameter] public MagicFormBase<TItem> Form { get; set; } = null!;

    [Inject]
    private IEnumerable<IMagicFieldHandler> FieldHandlers { get; set; } = null!;

    /// <summary>
    /// Tiny maps to "flex-grow: 1; padding: 0px 5px 5px; width: 25%;". A null hint throws during
    /// rendering. Any hint not listed here gets a plain full width with no grow or padding.
    /// </summary>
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
