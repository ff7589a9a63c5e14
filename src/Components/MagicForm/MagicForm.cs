/*
 * Renders an edit form for a TItem whose fields are declared by Field child components.
 * BuildRenderTree first renders the child content inside a cascading value of the form so the
 * fields can register. Once the activity monitor reports loaded and data is set, it shows a
 * Back/Save toolbar, an edit zone for fields outside any section and one tab per section.
 * Skeletons stand in while loading. A save-result handler attached in OnInitialized and removed in
 * Dispose shows a snackbar, and Back asks for confirmation when changes are unsaved.
 */
using System.Reflection;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using ZenlaNia.Core.Essentials.Client.Components.Dialogs;
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers;
using ZenlaNia.Core.FieldProviderPattern;
using Field = ZenlaNia.Core.FieldProviderPattern.Field;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm;

/// <summary>
/// Carries the outcome of a save to ChangesSaved subscribers; Succeeded chooses the success or the
/// error snackbar in HandleFormSaved.
/// </summary>
public class MagicFormChangesSavedEventArgs : EventArgs
{
    public bool Succeeded { get; set; }
}

public class MagicForm<TItem> : MagicFormBase<TItem>, IDisposable
{
    [Inject]
    IDialogService DialogService { get; set; }
    
    [Inject]
    IJSRuntime JSRuntime { get; set; }

    [Inject]
    ISnackbar SnackbarService { get; set; }

    [Inject]
    IEnumerable<IMagicFieldHandler> FieldHandlers { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals tied to source position, which Blazor's diffing relies
    /// on; the loops below reuse the same numbers on every iteration.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // ChildContent sits outside ActivityStatusView, so Field children initialize and register
        // even while loading.
        builder.OpenComponent<CascadingValue<MagicForm<TItem>>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.AddContent(3, ChildContent);
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n\r\n");

        builder.OpenComponent<ActivityStatusView>(5);
        builder.AddAttribute(6, "Monitor", activityMonitor);
        builder.AddAttribute(7, "Loaded", (RenderFragment)(loadedBuilder =>
        {
            // Nothing is shown until data is set, even after the monitor reports loaded.
            if (data != null)
            {
                loadedBuilder.OpenElement(8, "div");
                loadedBuilder.AddAttribute(9, "class", "d-flex justify-space-between align-center");
                if (!HideButtons)
                {
                    loadedBuilder.OpenElement(10, "div");
                    loadedBuilder.AddAttribute(11, "class", "d-flex");

                    loadedBuilder.OpenComponent<MudButton>(12);
                    loadedBuilder.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
                    loadedBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddContent(15, "Back");
                    }));
                    loadedBuilder.CloseComponent();
                    loadedBuilder.AddMarkupContent(16, "\r\n                        ");

                    loadedBuilder.OpenComponent<MudButton>(17);
                    loadedBuilder.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSave));
                    loadedBuilder.AddAttribute(19, "Color", Color.Primary);
                    loadedBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddContent(21, "Save");
                    }));
                    loadedBuilder.CloseComponent();

                    loadedBuilder.CloseElement();
                }
                else
                {
                    // The empty div keeps the justify-space-between layout, so the saving
                    // indicator stays on the right when the buttons are hidden.
                    loadedBuilder.AddMarkupContent(22, "<div></div>");
                }

                if (SavingChanges)
                {
                    loadedBuilder.OpenElement(23, "div");
                    loadedBuilder.AddAttribute(24, "class", "d-flex align-center");
                    loadedBuilder.OpenComponent<MudProgressCircular>(25);
                    loadedBuilder.AddAttribute(26, "Indeterminate", true);
                    loadedBuilder.AddAttribute(27, "Color", Color.Primary);
                    loadedBuilder.AddAttribute(28, "Size", Size.Small);
                    loadedBuilder.CloseComponent();
                    loadedBuilder.AddMarkupContent(29, "\r\n                        ");
                    loadedBuilder.AddMarkupContent(30, "<span class=\"ml-2 mud-typography-subtitle2\">Saving Changes</span>");
                    loadedBuilder.CloseElement();
                }
                loadedBuilder.CloseElement();

                // Each edit zone gets its own cascading reference to the form, the shared
                // EditContext and data, and a subset of fields; fields outside every section
                // appear here, above the tabs.
                loadedBuilder.OpenComponent<CascadingValue<MagicForm<TItem>>>(31);
                loadedBuilder.AddAttribute(32, "Value", this);
                loadedBuilder.AddAttribute(33, "ChildContent", (RenderFragment)(zoneBuilder =>
                {
                    zoneBuilder.OpenComponent<MagicFormEditZone<TItem>>(34);
                    zoneBuilder.AddAttribute(35, "EditContext", EditContext);
                    zoneBuilder.AddAttribute(36, "Data", data);
                    zoneBuilder.AddAttribute(37, "Fields", GetFieldsNotInAnySection());
                    zoneBuilder.CloseComponent();
                }));
                loadedBuilder.CloseComponent();

                // Tabs appear only when sections exist, and each tab's zone gets
                // GetFieldsForSection for its section. A form with two sections therefore shows
                // the unsectioned fields plus two tabs.
                if (SectionElements.Any())
                {
                    loadedBuilder.OpenComponent<MudTabs>(38);
                    loadedBuilder.AddAttribute(39, "ChildContent", (RenderFragment)(tabsBuilder =>
                    {
                        foreach (var sectionElement in SectionElements)
                        {
                            tabsBuilder.OpenComponent<MudTabPanel>(40);
                            tabsBuilder.AddAttribute(41, "Text", sectionElement.Title);
                            tabsBuilder.AddAttribute(42, "ChildContent", (RenderFragment)(panelBuilder =>
                            {
                                panelBuilder.OpenComponent<CascadingValue<MagicForm<TItem>>>(43);
                                panelBuilder.AddAttribute(44, "Value", this);
                                panelBuilder.AddAttribute(45, "ChildContent", (RenderFragment)(zoneBuilder =>
                                {
                                    zoneBuilder.OpenComponent<MagicFormEditZone<TItem>>(46);
                                    zoneBuilder.AddAttribute(47, "EditContext", EditContext);
                                    zoneBuilder.AddAttribute(48, "Data", data);
                                    zoneBuilder.AddAttribute(49, "Fields", GetFieldsForSection(sectionElement));
                                    zoneBuilder.CloseComponent();
                                }));
                                panelBuilder.CloseComponent();
                            }));
                            tabsBuilder.CloseComponent();
                        }
                    }));
                    loadedBuilder.CloseComponent();
                }
            }
        }));
        builder.AddAttribute(50, "Loading", (RenderFragment)(loadingBuilder =>
        {
            // One 20px skeleton per public property of TItem, for example five rows for a type
            // with five public properties; GetProperties runs again on every loop test.
            for (int i = 0; i < typeof(TItem).GetProperties().Length; i++)
            {
                loadingBuilder.OpenComponent<MudSkeleton>(51);
                loadingBuilder.AddAttribute(52, "Height", "20px");
                loadingBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // Paired with the removal in Dispose, which Blazor calls when the component leaves the
        // render tree because it implements IDisposable.
        ChangesSaved += HandleFormSaved;
        base.OnInitialized();
    }
    
    public void Dispose()
    {
        ChangesSaved -= HandleFormSaved;
    }

    private void HandleFormSaved(object sender, MagicFormChangesSavedEventArgs args)
    {
        if (args.Succeeded)
        {
            // A null or empty Key is treated as creating a new item, so the message names the
            // humanized type, e.g. "CustomerOrder" becomes "Customer Order".
            SnackbarService.Add(!string.IsNullOrEmpty(Key) ? $"Saved Changes for {Key}" : $"Successfully Created {data.GetType().Name.Humanize(LetterCasing.Title)}", Severity.Success);
        }
        else
        {
            // The error snackbar names the Key when it is non-null, else the humanized runtime
            // type of data, which must then be non-null.
            SnackbarService.Add(Key != null ? $"Failed to changes for {Key}" : $"Failed to create {data.GetType().Name.Humanize(LetterCasing.Title)}",Severity.Error);
        }
    }
    
    /// <summary>
    /// With unsaved changes it awaits SaveChangesDialog and steps back one browser history entry
    /// only if the dialog was not canceled; otherwise it steps back at once.
    /// </summary>
    private async void GoBack()
    {
        if (UnsavedChanges)
        {
            var dialogRef = DialogService.Show<SaveChangesDialog>("Go Back");
            DialogResult result = await dialogRef.Result;

            if (!result.Canceled)
            {
                await JSRuntime.InvokeVoidAsync("history.go", "-1");
            }
        }
        else
        {
            await JSRuntime.InvokeVoidAsync("history.go", "-1");
        }
    }
}
