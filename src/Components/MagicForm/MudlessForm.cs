/*
 * Renders the form with plain HTML elements rather than MudBlazor components. The page's child
 * content is cascaded first; that is where Section children register through AddSection. Next, an
 * ActivityStatusView shows a spinner for the monitored load and then the form. Once data exists,
 * it draws default Back and Save buttons unless ActionButtons is supplied. It then draws one edit
 * zone for fields that no section claims, and a titled edit zone for each section holding that
 * section's fields. Every zone gets the shared EditContext and data, with this form cascaded so
 * the zone can mark unsaved changes.
 */
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers;
using ZenlaNia.Core.Shared.Client.StateManagement;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm;

public class MudlessForm<TItem> : MagicFormBase<TItem>
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The cascade wraps only ChildContent, so children such as Section find this form as their
        // parent. It lies outside the ActivityStatusView, so it renders whichever fragment that
        // view is showing.
        builder.OpenComponent<CascadingValue<MudlessForm<TItem>>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(contentBuilder => {
            contentBuilder.AddContent(3, ChildContent);
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n\r\n");
        builder.OpenComponent<ActivityStatusView>(5);
        builder.AddAttribute(6, "Monitor", activityMonitor);
        builder.AddAttribute(7, "Loaded", (RenderFragment)(loadedBuilder => {
            // For a new record, data comes from Activator.CreateInstance, so this mostly guards
            // the case where Get has returned null.
            if (data is not null)
            {
                // Supplying ActionButtons replaces these defaults; the supplied content is placed
                // after the sections instead of before the fields.
                if(ActionButtons == null)
                {
                    loadedBuilder.OpenElement(8, "div");
                    loadedBuilder.AddAttribute(9, "style", "text-align: left");
                    loadedBuilder.OpenElement(10, "button");
                    loadedBuilder.AddAttribute(11, "type", "button");
                    loadedBuilder.AddAttribute(12, "class", "btn");
                    // Goes back one history step without saving anything.
                    loadedBuilder.AddAttribute(13, "onclick", EventCallback.Factory.Create(this, GoBack));
                    loadedBuilder.AddContent(14, "Back");
                    loadedBuilder.CloseElement();
                    loadedBuilder.AddMarkupContent(15, "\r\n                    ");
                    loadedBuilder.OpenElement(16, "button");
                    loadedBuilder.AddAttribute(17, "type", "button");
                    loadedBuilder.AddAttribute(18, "class", "btn btn-primary");
                    // OnSave validates first; on success it updates when Key is set, or creates
                    // and then also navigates back.
                    loadedBuilder.AddAttribute(19, "onclick", EventCallback.Factory.Create(this, OnSave));
                    loadedBuilder.AddContent(20, "Save");
                    loadedBuilder.CloseElement();
                    loadedBuilder.CloseElement();
                }
                // The outer cascade covers only ChildContent, so each zone needs its own cascade
                // to receive this form as its Form.
                loadedBuilder.OpenComponent<CascadingValue<MudlessForm<TItem>>>(21);
                loadedBuilder.AddAttribute(22, "Value", this);
                loadedBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(zoneBuilder => {
                    zoneBuilder.OpenComponent<MagicFormEditZone<TItem>>(24);
                    zoneBuilder.AddAttribute(25, "EditContext", EditContext);
                    zoneBuilder.AddAttribute(26, "Data", data);
                    // Fields whose keys appear in no section's Show list; when there are no
                    // sections, this is every visible field.
                    zoneBuilder.AddAttribute(27, "Fields", GetFieldsNotInAnySection());
                    zoneBuilder.CloseComponent();
                }));
                loadedBuilder.CloseComponent();
                // Sections appear in the order they registered, below the main zone; AddSection
                // merges any duplicate titles case-insensitively.
                if (SectionElements.Any())
                {
                    foreach (var sectionElement in SectionElements)
                    {
                        loadedBuilder.OpenElement(28, "div");
                        loadedBuilder.AddAttribute(29, "class", SectionClass);
                        loadedBuilder.OpenElement(30, "h2");
                        loadedBuilder.AddAttribute(31, "class", SectionHeaderClass);
                        loadedBuilder.AddAttribute(32, "style", "margin-top: 1.5rem; margin-bottom:0.5rem");
                        loadedBuilder.AddContent(33, sectionElement.Title);
                        loadedBuilder.CloseElement();
                        loadedBuilder.AddMarkupContent(34, "\r\n                        ");
                        loadedBuilder.OpenComponent<CascadingValue<MudlessForm<TItem>>>(35);
                        loadedBuilder.AddAttribute(36, "Value", this);
                        loadedBuilder.AddAttribute(37, "ChildContent", (RenderFragment)(zoneBuilder => {
                            zoneBuilder.OpenComponent<MagicFormEditZone<TItem>>(38);
                            zoneBuilder.AddAttribute(39, "EditContext", EditContext);
                            zoneBuilder.AddAttribute(40, "Data", data);
                            // Keeps the order of the section's Show keys and includes only the
                            // fields that the form's own Show filter and Visible flags allow.
                            zoneBuilder.AddAttribute(41, "Fields", GetFieldsForSection(sectionElement));
                            zoneBuilder.CloseComponent();
                        }));
                        loadedBuilder.CloseComponent();
                        loadedBuilder.CloseElement();
                    }
                }
                // Custom buttons go after every section, at the bottom of the form.
                if (ActionButtons != null)
                    loadedBuilder.AddContent(42, ActionButtons);
            }
        }));
        // A static placeholder shown while the monitor reports activity in progress.
        builder.AddAttribute(43, "Loading", (RenderFragment)(loadingBuilder => {
            loadingBuilder.AddMarkupContent(44, "<div class=\"card\"><div class=\"spinner\"></div></div>");
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Applied as the class of each section's wrapper div; SectionHeaderClass below styles the h2
    /// title.
    /// </summary>
    [Parameter] public string SectionClass { get; set; } = default!;
    [Parameter] public string SectionHeaderClass { get; set; } = default!;
    [Parameter] public RenderFragment? ActionButtons { get; set; }

    [Inject]
    private IJSRuntime? JSRuntime { get; set; }
    
    [Inject]
    private IEnumerable<IMagicFieldHandler> FieldHandlers { get; set; } = null!;
    
    /// <summary>
    /// Relies on the browser's history rather than on Blazor navigation, so the previous page in
    /// history is whatever the user last visited.
    /// </summary>
    private async Task GoBack()
    {
        await JSRuntime!.InvokeVoidAsync("history.go", "-1");
    }
}
