using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Humanizer;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using MudBlazor.Utilities;
using ZenlaNia.Ext;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm.Exceptions;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm.Validators;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using Microsoft.AspNetCore.Components;
using ZenlaNia.Core.Shared.Generics;

public partial class MagicEditForm<TItem>
{
    #region Inject
    
    /// <summary>
    /// JS runtime for interop calls from the form.
    /// </summary>
    [Inject] protected IJSRuntime js { get; set; }

    [Inject] private MudBlazor.IScrollManager ScrollManager { get; set; }

    #endregion

    /// <summary>
    /// Holds all form errors; it must be cascaded in, since OnSubmit uses it without a null check.
    /// </summary>
    [CascadingParameter] MagicFormErrorMerger MagicFormErrorMerger { get; set; }
    [CascadingParameter] MagicViewAuthorizer? ViewAuthorizer { get; set; }

    /// <summary>
    /// Only SubmitFunction is called by OnSubmit; these start as no-ops, so an unset callback does
    /// nothing.
    /// </summary>
    [Parameter] public Func<TItem, Task> OnSubmitEdit { get; set; } = _ => Task.CompletedTask;
    [Parameter] public Func<TItem, Task> OnSubmitCreate { get; set; } = _ => Task.CompletedTask;
    [Parameter] public Func<TItem, Task> SubmitFunction { get; set; } = _ => Task.CompletedTask;

    [Parameter] public MagicFormEditMode EditMode { get; set; } = MagicFormEditMode.Create;

    [Parameter] public TItem PresetData { get; set; }

    [Parameter] public IEnumerable<Field<TItem>> Fields { get; set; }

    [Parameter] public RenderFragment Loading { get; set; }

    [Parameter] public RenderFragment Recap { get; set; }

    [Parameter] public Action<MagicFormValidationMap> SetStaticValidationsFromAttribute { get; set; } = _ => { };

    [Parameter] public EventCallback<ValidationHelper<TItem>> SetValidations { get; set; }
    /// <summary>
    /// Use to wrap a button to override the default submit button. The submit reference is provided.
    /// Display is tied to <see cref="ShowSubmitButton"/>
    /// </summary>
    [Parameter] public RenderFragment<Func<Task>>? CustomSubmitButtonSurround { get; set; } = null;

    /// <summary>
    /// If you use <see cref="SetValidations"/> the default mudForm validations get overridden.  In order to have
    /// both a validator and the regular validations, you must call <see cref="FillDefaultValidationsForFields"/>
    /// on your `SetValidations` setter lambda on the <see cref="ValidationHelper{TItem}"/>.  This validator has all convenient
    /// methods like quick adding fields, adding common validations (Numeric, etc), validate with callback, etc.<br/>
    /// See <see cref="SetValidations"/> for a complete example.<br/>
    /// See <see cref="OnSubmitValidation"/> for how to clientwide validate you field, which should be the 90% use case.
    /// </summary>
    [Parameter] public bool UsedDefaultValidationsFromAttributes { get; set; } = true;

    [Parameter] public ValidationManager? ValidationManager { get; set; }

    /// <summary>
    /// should supply when <see cref="UsedDefaultValidationsFromAttributes"/> is https://learn.microsoft.com/en-us/dotnet/api/system.componentmodel.dataannotations.validationattribute?view=net-6.0
    /// </summary>
    [Parameter]
    public Template<TItem>? Template { get; set; }

    /// <summary>
    /// Default: true - will show submit button with could have additional content/validation causing
    /// the user to not be able to submit the form
    /// </summary>
    [Parameter]
    public bool? ShowSubmitButton { get; set; }

    /// <summary>
    /// Used to get input focus to a newly supplied field after `ResetAndAddFields` is called.
    /// </summary>
    [Parameter]
    public Guid? FocusField { get; set; }

    [Parameter]
    public RenderFragment? WindowButtonBar { get; set; }

    /// <summary>
    /// When set, the MagicForm will cancel when the component fires customCancel in the browser.  This is typically from `window.customCancel()` in Javascript
    /// </summary>
    [Parameter]
    public Action? CancelCallback { get; set; }

    /// <summary>
    /// After a check that failed, the first error is scrolled into view.
    /// </summary>
    [Parameter] public bool ScrollErrorAfterValidation { get; set; } = true;

    /// <summary>
    /// Throws when the form's model holds no item to check.
    /// </summary>
    [Parameter] public bool ThrowIfModelIsWrong { get; set; }

    /// <summary>
    /// True once a created item was submitted and the form holds a fresh one.
    /// </summary>
    public bool FreshlyCreated { get; private set; }

    /// <summary>
    /// The item edited.
    /// </summary>
    public TItem ItemInstance => Model.Instance;

    private Template<TItem>? _model;
    private Template<TItem> Model => _model ??= Template ?? new Template<TItem>(PresetData);
    private bool _submitting;
    private MagicFormValidationMapItem? _errorLocation;
    private MagicFormValidationMap DefaultErrors { get; } = new();

    /// <summary>
    /// This form takes its fields from Fields, not from a FieldProvider.
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        OnInitializedInternal();
        return Task.CompletedTask;
    }

    private IEnumerable<Field<TItem>> VisibleFields(MagicFormEditMode editMode) => FilterFields(Fields, editMode);

    /// <summary>
    /// The fields shown in the edit mode: those not hidden.
    /// </summary>
    private static IEnumerable<Field<TItem>> FilterFields(IEnumerable<Field<TItem>>? fields, MagicFormEditMode editMode) =>
        fields?.Where(field => field.Visible).ToList() ?? new List<Field<TItem>>();

    private void StoreFormLocation(MagicFormValidationMapItem error) => _errorLocation = error;

    private void CheckIfShouldTrySetFocus()
    {
        if (_errorLocation is null)
            return;

        _ = ScrollManager.ScrollIntoViewAsync($"#{_errorLocation.Id}", MudBlazor.ScrollBehavior.Smooth);
        _errorLocation = null;
    }

    /// <summary>
    /// In Create mode the form moves on to a fresh item, so the next submit creates another.
    /// </summary>
    private bool ReFreshCreatedItem()
    {
        if (EditMode != MagicFormEditMode.Create)
            return false;

        _model = new Template<TItem>(Activator.CreateInstance<TItem>());
        WireEditContext();
        return true;
    }

    /// <summary>
    /// Fields are filtered by EditMode before the edit context is made, so fields hidden in this
    /// mode never take part.
    /// </summary>
    private void OnInitializedInternal()
    {
        Fields = FilterFields(Fields, EditMode);
        WireEditContext();
    }

    /// <summary>
    /// Replaces the context with one over the current Model, dropping earlier validation state and
    /// field changes.
    /// </summary>
    public void WireEditContext()
    {
        //Setup edit context with fresh data
        EditContext = new EditContext(Model);
    }

    /// <summary>
    /// Submit function that all entries to use set to MagicForm's OnSubmit.  OnValidSubmit would be used to setup a
    /// reload of trades for a group or call some other method to show
    /// </summary>
    public bool IsValid;
    private async Task OnSubmit()
    {
        try
        {
            // Set before any validation and rendered at once, so the spinner shows while
            // validators run.
            _submitting = true;
            StateHasChanged();
            
            // Every visible field gets a default error message registered before validation.
            foreach (var field in VisibleFields(EditMode))
            {
                DefaultErrors.AddToMagicFormErrors(field.Key, "Invalid data, please re-enter.");
            }

            //If there is a defined validator validate and move on
            var magicFormValidationMapItem = ValidationManager?.Validate();
            // Custom validator errors go under the "custom-form" key; with no manager an empty map
            // still resets that key.
            await MagicFormErrorMerger.UpdateErrorsForMagicFormAsync("custom-form", magicFormValidationMapItem ?? new());


            //If there are in-line defined validations
            if (UsedDefaultValidationsFromAttributes)
            {
                // Attribute rules are loaded into the shared map before EditContext.Validate, so
                // both sources are merged.
                SetStaticValidationsFromAttribute.Invoke(MagicFormErrorMerger.MagicFormValidationMap);

                EditContext.Validate();
                await MagicFormErrorMerger.SetMagicFormErrorsFromMudFormErrorsAsync(EditContext, ScrollErrorAfterValidation, ThrowIfModelIsWrong);
            }

            // The form is valid when no source reported an error.
            IsValid = !MagicFormErrorMerger.AreThereAnyErrors();

            if (IsValid is false)
            {
                _submitting = false;
                StateHasChanged();

                // Errors are shown beside their fields; focus is then moved to the error field
                // when required.
                await MagicFormErrorMerger.ShowErrorsBelowFields(StoreFormLocation, errorThatWillBeDisplayed =>
                {
                });
                CheckIfShouldTrySetFocus();
                return;
            }


            // Go to submit function (Check somehow the correct action is chosen)
            await SubmitFunction(ItemInstance);
            // Runs only after SubmitFunction completes without throwing.
            FreshlyCreated = ReFreshCreatedItem();
            _submitting = false;
            CheckIfShouldTrySetFocus();
        }
        catch (Exception e)
        {
            _submitting = false;
            StateHasChanged();
            // Known client and input exceptions are recorded without showing a popup error; all
            // others are shown.
            if (e is ZenlaNiaClientException or InvalidInputException)
            {
                await MagicFormErrorMerger.UpdateErrorsForMagicFormAsync("custom-form", new()
                {
                    new("unknown", "unknownerrorkeys", new List<string> { e.Message })
                }, showError: false);
            }
            else
            {
                await MagicFormErrorMerger.UpdateErrorsForMagicFormAsync("custom-form", new()
                {
                    new("notanid", "unknownerrorkeys", new List<string> { e.Message })
                });
            }

            // Errors are rendered beside fields before rethrowing, so the caller still sees the
            // exception.
            await MagicFormErrorMerger.ShowErrorsBelowFields(x => { });

            Console.WriteLine(e.Message);
            Console.WriteLine(e.ToString());
            throw;
        }
    }
}
