using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers;
using ZenlaNia.Core.Shared.Client.StateManagement;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm;

/// <summary>
/// A plain form layout: the main edit zone holds fields not claimed by sections, followed by one
/// titled zone for each section.
/// </summary>
public class MudlessForm<TItem> : MagicFormBase<TItem>
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // ChildContent is rendered first so the declared fields and sections register with the
        // form before the zones are filled.
        __builder.OpenComponent<CascadingValue<MudlessForm<TItem>>>(0);
        __builder.AddAttribute(1, "Value", this);
        __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(3, ChildContent);
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(4, "\r\n\r\n");
        __builder.OpenComponent<ActivityStatusView>(5);
        __builder.AddAttribute(6, "Monitor", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ZenlaNia.Core.Shared.Client.StateManagement.IStateMonitor>(activityMonitor));
        __builder.AddAttribute(7, "Loaded", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            if (data is not null)
            {
                // The default Back and Save buttons appear only when no ActionButtons are
                // supplied; the custom buttons are placed after the sections.
                if(ActionButtons == null)
                {
                    __builder2.OpenElement(8, "div");
                    __builder2.AddAttribute(9, "style", "text-align: left");
                    __builder2.OpenElement(10, "button");
                    __builder2.AddAttribute(11, "type", "button");
                    __builder2.AddAttribute(12, "class", "btn");
                    __builder2.AddAttribute(13, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, GoBack));
                    __builder2.AddContent(14, "Back");
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(15, "\r\n                    ");
                    __builder2.OpenElement(16, "button");
                    __builder2.AddAttribute(17, "type", "button");
                    __builder2.AddAttribute(18, "class", "btn btn-primary");
                    __builder2.AddAttribute(19, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OnSave));
                    __builder2.AddContent(20, "Save");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
                __builder2.OpenComponent<CascadingValue<MudlessForm<TItem>>>(21);
                __builder2.AddAttribute(22, "Value", this);
                __builder2.AddAttribute(23, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MagicFormEditZone<TItem>>(24);
                    __builder3.AddAttribute(25, "EditContext", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.Forms.EditContext>(EditContext));
                    __builder3.AddAttribute(26, "Data", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<TItem>(data));
                    __builder3.AddAttribute(27, "Fields", GetFieldsNotInAnySection());
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                if (SectionElements.Any())
                {
                    foreach (var sectionElement in SectionElements)
                    {
                        __builder2.OpenElement(28, "div");
                        __builder2.AddAttribute(29, "class", SectionClass);
                        __builder2.OpenElement(30, "h2");
                        __builder2.AddAttribute(31, "class", SectionHeaderClass);
                        __builder2.AddAttribute(32, "style", "margin-top: 1.5rem; margin-bottom:0.5rem");
                        __builder2.AddContent(33, sectionElement.Title);
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(34, "\r\n                        ");
                        __builder2.OpenComponent<CascadingValue<MudlessForm<TItem>>>(35);
                        __builder2.AddAttribute(36, "Value", this);
                        __builder2.AddAttribute(37, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.OpenComponent<MagicFormEditZone<TItem>>(38);
                            __builder3.AddAttribute(39, "EditContext", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.Forms.EditContext>(EditContext));
                            __builder3.AddAttribute(40, "Data", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<TItem>(data));
                            __builder3.AddAttribute(41, "Fields", GetFieldsForSection(sectionElement));
                            __builder3.CloseComponent();
                        }));
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                    }
                }
                if (ActionButtons != null)
                    __builder2.AddContent(42, ActionButtons);
            }
        }));
        __builder.AddAttribute(43, "Loading", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddMarkupContent(44, "<div class=\"card\"><div class=\"spinner\"></div></div>");
        }));
        __builder.CloseComponent();
    }

    [Parameter] public string SectionClass { get; set; } = default!;
    [Parameter] public string SectionHeaderClass { get; set; } = default!;
    [Parameter] public RenderFragment? ActionButtons { get; set; }

    [Inject]
    private IJSRuntime? JSRuntime { get; set; }
    
    [Inject]
    private IEnumerable<IMagicFieldHandler> FieldHandlers { get; set; } = null!;
    
    /// <summary>
    /// Steps back one history entry without saving.
    /// </summary>
    private async Task GoBack()
    {
        await JSRuntime!.InvokeVoidAsync("history.go", "-1");
    }
}
