namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm.Validators;

/// <summary>
/// The messages for one field Key; Id is the element they are shown in.
/// </summary>
public record MagicFormValidationMapItem(string Id, string Key, List<string> Messages);

/// <summary>
/// A form's errors, one item per field key.
/// </summary>
public class MagicFormValidationMap : List<MagicFormValidationMapItem>
{
    /// <summary>
    /// The id of the element that shows a field's errors.
    /// </summary>
    public static string ErrorElementId(string key) => $"magic-form-error-{key}";

    /// <summary>
    /// Sets the message for key, replacing the one it had.
    /// </summary>
    public void AddToMagicFormErrors(string key, string message)
    {
        RemoveAll(item => item.Key == key);
        Add(new MagicFormValidationMapItem(ErrorElementId(key), key, new List<string> { message }));
    }
}

/// <summary>
/// Runs a host's own checks of a form's item.
/// </summary>
public class ValidationManager
{
    private readonly Func<MagicFormValidationMap> _validate;

    public ValidationManager(Func<MagicFormValidationMap> validate)
    {
        _validate = validate;
    }

    public MagicFormValidationMap Validate() => _validate();
}

public class ValidationHelper<TItem>
{
}

public class MagicViewAuthorizer
{
}
