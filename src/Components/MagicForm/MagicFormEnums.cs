namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm
{
    /// <summary>
    /// Kinds of field a dynamic form can render.
    /// </summary>
    public enum FieldType
    {
        Text,
        Code,
    }
    /// <summary>
    /// Size hints for rendered fields; Default leaves sizing unchanged.
    /// </summary>
    public enum FieldSizeHint
    {
        Default,
        Tiny,
        Small,
        Large
    }
    /// <summary>
    /// Whether a form creates a new item or edits one.
    /// </summary>
    public enum MagicFormEditMode
    {
        Create,
        Edit
    }
}
