using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers;
using ZenlaNia.Core.FieldProviderPattern;
using ZenlaNia.Core.Shared.Client.StateManagement;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm;

/// <summary>
/// Base for forms built from a FieldProvider: loads or creates the record, merges provider fields
/// with declared fields and sections, validates and saves.
/// </summary>
public class MagicFormBase<TItem> : ComponentBase
{
    //Parameters
    [Parameter] public RenderFragment? ChildContent { get; set; }

    [Parameter] public Func<Task<TItem>>? Get { get; set; }

    [Parameter] public Func<TItem, Task<TItem>>? Create { get; set; }

    [Parameter] public Func<TItem, Task<TItem>>? Update { get; set; }

    [Parameter] public string? Key { get; set; }

    [Parameter] public string? Show { get; set; }

    [Parameter] public bool HideButtons { get; set; }
    
    [Parameter] public FieldProvider<TItem>? FieldProvider { get; set; }
    [Parameter] public Func<Task>? PrepareFieldProvider { get; set; }
    
    //Event Handlers
    protected event EventHandler<MagicFormChangesSavedEventArgs>? ChangesSaved;
    
    //Properties
    [Inject]
    private IJSRuntime? JSRuntime { get; set; }
    
    [Inject]
    private IEnumerable<IMagicFieldHandler> FieldHandlers { get; set; } = null!;
    
    protected TItem data = default!;
    protected ActivityMonitor activityMonitor = new ActivityMonitor();

    protected EditContext EditContext = null!;
    protected List<Field<TItem>> FieldElements = new();
    protected List<Section<TItem>> SectionElements = new();

    protected List<Field<TItem>> _fieldsToAdd = new(); //used to store fields until this class has finished initialization

    protected bool SavingChanges = false;
    protected bool UnsavedChanges = false;

    protected async Task InitializeFields()
    {
        // Key is not checked here; a null or empty Key means a new record is created instead of
        // loaded.
        if (FieldProvider is null || Get is null || Create is null || Update is null)
            throw new NotImplementedException("The MagicForm component has not been fully defined. Please define parameters FieldProvider, Get, Create, Update, and Key.");
        // With no Key the record comes from the parameterless constructor, so TItem needs a public
        // one or Activator throws.
        if (!string.IsNullOrEmpty(Key))
            data = await activityMonitor.RunTask(Get());
        else
            data = Activator.CreateInstance<TItem>();

        // The EditContext must wrap the same instance the field getters and setters close over, so
        // it is rebuilt after every load.
        EditContext = new(data!);
        if (PrepareFieldProvider is not null)
            await PrepareFieldProvider();
        
        // Rebuilding the list drops any overrides merged by AddField earlier, which is why every
        // declared field is replayed below.
        FieldElements = new List<Field<TItem>>();

        FieldProvider.GetFields();
        
        foreach (var field in FieldProvider.GetFields())
        {
            // GetValue and SetValue capture the field and read the data field when called, so they
            // follow later reassignments of data.
            FieldElements.Add(new Field<TItem>
            {
                Key = field.Key,
                DisplayName = field.Key.Humanize(),
                Type = field.Type,
                GetValue = () => FieldProvider.GetValue(data, field.Key),
                SetValue = value => FieldProvider.SetValue(data, field.Key, value),
                IsReadOnly = field.IsReadOnly,
                Source = field,
                SizeHint = FieldSizeHintProvider.GetHint(field),
                Required = field.Required,
                ContentFormat = field.ContentFormat,
                ValueOptions = field.ValueOptions,
                Placeholder = field.Placeholder
            });
        }
        
        //load all fields added before this class had been initialized
        foreach (var field in _fieldsToAdd)
        {
            // FieldElements now holds the provider fields, so AddField merges instead of queueing
            // again.
            AddField(field);
        }

        StateHasChanged();
    }

    protected override async Task OnInitializedAsync()
    {
        await InitializeFields();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Reloads the record and rebuilds every field, discarding edits that were not saved.
    /// </summary>
    public async Task Redraw() => await InitializeFields();

    protected IEnumerable<Field<TItem>> GetFieldsForSection(Section<TItem> section)
    {
        List<Field<TItem>> result = new List<Field<TItem>>();

        // A section with an empty Show gets no fields.
        if (!string.IsNullOrWhiteSpace(section.Show))
        {
            //get all the fields that have already been marked as visible
            var visibleFields = GetFields();

            //get the fields needed for this section
            string[] sectionFieldKeys = section.Show.Split(",").Select(s => s.Trim()).ToArray();

            for (var i = 0; i < sectionFieldKeys.Length; i++)
            {
                //find the field that needs to be added to the section
                string key = sectionFieldKeys[i];
                // Only fields that pass the form-level Show filter and Visible flag can appear in
                // a section, in the order the section lists them.
                var field = visibleFields.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.CurrentCultureIgnoreCase));

                //add it to the result
                if (field is not null)
                {
                    result.Add(field);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Fields claimed by any section are left out of the main zone so each shows only once.
    /// </summary>
    protected IEnumerable<Field<TItem>> GetFieldsNotInAnySection()
    {
        var fields = GetFields().ToList();

        if (SectionElements is null || !SectionElements.Any())
        {
            return fields;
        }

        //get all the keys of fields that are used in any of the sections
        var allSectionKeys = SectionElements.SelectMany(se => se.Show?.Split(",").Select(s => s.Trim()).ToArray());

        //filter out all fields that are used in sections so they don't show accidentally in the main edit zone anymore
        return fields.Where(f => !allSectionKeys.Contains(f.Key, StringComparer.CurrentCultureIgnoreCase));
    }

    /// <summary>
    /// With Show set, the result follows the order of the keys in Show, not the provider order;
    /// unknown keys are skipped.
    /// </summary>
    protected IEnumerable<Field<TItem>> GetFields()
    {
        //when the option to hide fields based on the "Show" parameter is given, filter the visible fields accordingly 
        if(!string.IsNullOrWhiteSpace(Show))
        {
            List<Field<TItem>> result = new List<Field<TItem>>();
            
            string[] keys = Show.Split(",", StringSplitOptions.TrimEntries); //Show can be a comma seperated string

            for (var i = 0; i < keys.Length; i++)
            {
                string key = keys[i];
                var field = FieldElements.FirstOrDefault( p => string.Equals(p.Key, key, StringComparison.CurrentCultureIgnoreCase));

                if (field is not null && field.Visible)
                {
                    result.Add(field);
                }
            }

            return result;
        }
        
        //if no show parameter is given, cascade all that aren't flagged Visible=false
        return FieldElements.Where(p => p.Visible);
    }

    /// <summary>
    /// Does nothing when validation fails, so ChangesSaved fires only after a save attempt.
    /// </summary>
    public async Task OnSave()
    {
        if (Validate())
        {
            try
            {
                // Update is chosen when Key is set; a null or empty Key made a new record in
                // InitializeFields, so that one is created.
                if (!string.IsNullOrEmpty(Key))
                {
                    SavingChanges = true;
                    data = await Update(data);

                    //trick to 'refresh'
                    EditContext = new(data!);
                }
                else
                {
                    SavingChanges = true;
                    data = await Create(data);

                    //trick to 'refresh'
                    EditContext = new(data!);

                    //go back to where the user was on the page
                    await JSRuntime!.InvokeVoidAsync("history.go", "-1");
                }
                
                ChangesSaved?.Invoke(this, new MagicFormChangesSavedEventArgs{Succeeded = true});
                
                SetUnsavedChanges(false);
            }
            catch (Exception)
            {
                // Listeners hear of the failure before the exception goes on to the caller.
                ChangesSaved?.Invoke(this, new MagicFormChangesSavedEventArgs{Succeeded = false});
                throw;
            }
            finally
            {
                SavingChanges = false;
                StateHasChanged();
            }
        }
    }

    public void SetUnsavedChanges(bool unsavedChanges) => UnsavedChanges = unsavedChanges;

    /// <summary>
    /// Called by field children; every field is kept and applied again at the end of each
    /// InitializeFields, and until the first one has begun it is only kept.
    /// </summary>
    protected internal void AddField(Field<TItem> field)
    {
        if(!_fieldsToAdd.Contains(field)) //kept, so that a rebuild of the list applies it again
            _fieldsToAdd.Add(field);

        if(EditContext is null) //this class hasn't been initialized yet
            return;

        //try to find the field based on its identification key
        var f = FieldElements.FirstOrDefault(p => string.Equals(p.Key, field.Key, StringComparison.CurrentCultureIgnoreCase));

        //if the field exists, copy over properties defined by the magic field
        if(f is not null)
        {
            // Declared values win when set; otherwise the provider values stay.
            f.DisplayName = field.DisplayName ?? f.DisplayName;
            f.ChildContent = field.ChildContent ?? f.ChildContent;
            f.Visible = field.Visible;
            f.GetValue = field.GetValue ?? f.GetValue;
            f.SetValue = field.SetValue ?? f.SetValue;
            f.SizeHint = field.SizeHint ?? f.SizeHint;
            // Required and read-only can only be turned on by a declared field, never off.
            f.Required = field.Required || f.Required; //apply the LARGEST restrictions from eithe the field or the learned field
            f.IsReadOnly = field.IsReadOnly || f.IsReadOnly;
            f.FieldType = field.FieldType;
        }
        else //add the magic field as it has been defined 
        {
            field.DisplayName = field.DisplayName ?? field.Key.Humanize();
            FieldElements.Add(field);
        }
        
        StateHasChanged();
    }

    /// <summary>
    /// Sections are matched by title ignoring case, so two sections with the same title merge into
    /// one.
    /// </summary>
    protected internal void AddSection(Section<TItem> section)
    {
        //try to find the section based on its title
        var f = SectionElements.FirstOrDefault(p => string.Equals(p.Title, section.Title, StringComparison.CurrentCultureIgnoreCase));

        //if the section exists, copy over properties defined by the magic section
        if (f is not null)
        {
            f.Title = section.Title ?? f.Title;
            f.Show = section.Show ?? f.Show;

        }
        else //add the magic section as it has been defined 
        {
            SectionElements.Add(section);
        }
        
        StateHasChanged();
    }

    private bool Validate()
    {
        //Validate the fields form the FieldProvider<TItem>
        bool basicValidation = EditContext.Validate();
        var other = new List<ValidationResult>();

        //If the object supports more advanced Validation based in the IValidatableObject interface, validate that too
        if (typeof(IValidatableObject).IsAssignableFrom(typeof(TItem)))
        {
            Validator.TryValidateObject(data, new ValidationContext(data!), other, validateAllProperties: true);
        }

        //concat and send the bool back
        return basicValidation && !other.Any();
    }

    /// <summary>
    /// Widths are shares of a flex row: Tiny 25% fits four per row, Small 50% fits two.
    /// </summary>
    private string GetDimensionsFromSizeHint(FieldSizeHint? sizeHint)
    {
        if (sizeHint is null)
        {
            throw new Exception("MagicForm Field components must have size hints");
        }

        string additionalSpecs = "flex-grow: 1; padding: 0px 5px 5px; ";
        //always divide 100% by the amount of columns you would like to respectivly have. 
        if (sizeHint == FieldSizeHint.Tiny) return $"{additionalSpecs}width: 25%;" ;
        if (sizeHint == FieldSizeHint.Small) return $"{additionalSpecs}width: 50%;" ;
        if (sizeHint == FieldSizeHint.Default || sizeHint == FieldSizeHint.Large) return $"{additionalSpecs}width: 100%;" ;
            
        // Other size hints get the plain width without the grow and padding rules.
        return "width: 100%;";
    }
}
