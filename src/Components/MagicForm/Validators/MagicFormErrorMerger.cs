using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm.Validators;

/// <summary>
/// Keeps a form's errors per source key ("custom-form" for the form's own checks, "attributes" for
/// the item's validation attributes and the EditContext), and shows them below their fields. A host
/// cascades one into a MagicEditForm.
/// </summary>
public class MagicFormErrorMerger
{
    private const string AttributesKey = "attributes";

    private readonly ISnackbar _snackbar;
    private readonly Dictionary<string, MagicFormValidationMap> _errors = new();
    private bool _scrollToError;

    public MagicFormErrorMerger(ISnackbar snackbar)
    {
        _snackbar = snackbar;
    }

    /// <summary>
    /// Static validations a host adds before each check; merged with the attributes' errors.
    /// </summary>
    public MagicFormValidationMap MagicFormValidationMap { get; } = new();

    /// <summary>
    /// Raised when the errors are to be shown again.
    /// </summary>
    public event Action? ErrorsShown;

    public IEnumerable<string> ErrorsFor(string fieldKey) =>
        _errors.Values.SelectMany(map => map).Where(item => item.Key == fieldKey).SelectMany(item => item.Messages).Distinct();

    public bool AreThereAnyErrors() => _errors.Values.Any(map => map.Any(item => item.Messages.Any()));

    /// <summary>
    /// Replaces the errors kept under formKey; with showError each message also pops up.
    /// </summary>
    public Task UpdateErrorsForMagicFormAsync(string formKey, MagicFormValidationMap errors, bool showError = true)
    {
        _errors[formKey] = errors;

        if (showError)
            foreach (var message in errors.SelectMany(item => item.Messages))
                _snackbar.Add(message, Severity.Error);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Checks the validation attributes of the item the EditContext's template holds, and merges the
    /// results with the EditContext's messages for the same fields and the static validations.
    /// With throwIfModelIsWrong, a model that holds no item throws.
    /// </summary>
    public Task SetMagicFormErrorsFromMudFormErrorsAsync(EditContext editContext, bool scrollToError, bool throwIfModelIsWrong)
    {
        var instance = editContext.Model.GetType().GetProperty("Instance")?.GetValue(editContext.Model);
        if (instance is null && throwIfModelIsWrong)
            throw new InvalidOperationException($"The form's model {editContext.Model.GetType().Name} holds no item to validate.");

        var item = instance ?? editContext.Model;
        var results = new List<ValidationResult>();
        Validator.TryValidateObject(item, new ValidationContext(item), results, validateAllProperties: true);

        var errors = new MagicFormValidationMap();
        foreach (var key in item.GetType().GetProperties().Select(p => p.Name))
        {
            var messages = results.Where(r => r.MemberNames.Contains(key)).Select(r => r.ErrorMessage!)
                .Concat(editContext.GetValidationMessages(editContext.Field(key)))
                .Concat(MagicFormValidationMap.Where(m => m.Key == key).SelectMany(m => m.Messages))
                .Distinct().ToList();

            if (messages.Any())
                errors.Add(new MagicFormValidationMapItem(MagicFormValidationMap.ErrorElementId(key), key, messages));
        }

        _errors[AttributesKey] = errors;
        _scrollToError = scrollToError;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Shows every error below its field. storeFormLocation hears of the first error when the last
    /// check asked to scroll to it; errorDisplayed hears of each error shown.
    /// </summary>
    public Task ShowErrorsBelowFields(Action<MagicFormValidationMapItem> storeFormLocation, Action<MagicFormValidationMapItem>? errorDisplayed = null)
    {
        var shown = _errors.Values.SelectMany(map => map).Where(item => item.Messages.Any()).ToList();

        if (_scrollToError && shown.FirstOrDefault() is { } first)
            storeFormLocation(first);

        foreach (var error in shown)
            errorDisplayed?.Invoke(error);

        ErrorsShown?.Invoke();
        return Task.CompletedTask;
    }
}
