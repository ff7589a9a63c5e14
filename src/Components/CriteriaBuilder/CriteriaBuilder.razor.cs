/*
 * Edits a nullable criteria expression tree against a schema fetched by name through the criteria
 * API. On initialization it loads the schema and buckets its attributes by grouping key, while an
 * activity monitor switches the field between skeleton placeholders and the loaded editor. The
 * loaded editor hands the root expression to a top-level CriteriaGroup. Edits from that group,
 * adding or removing the whole expression, and deleting nested nodes all end in OnChanged, which
 * marks the field touched and raises ValueChanged for two-way binding. Deleting a node removes it
 * in place from whichever group holds it, then prunes empty child groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ZenlaNia.Core.CriteriaModule.Shared;
using ZenlaNia.Core.Essentials.Client.Components;
using ZenlaNia.Core.Essentials.Client.Components.Dialogs;
using ZenlaNia.Core.Shared.Client.StateManagement;
using ZenlaNia.Core.Shared.Criteria;
using Olympic.Modules.CriteriaBuilder.Schema;

namespace ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder;

public class CriteriaBuilder : ComponentBase
{
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private ICriteriaApi CriteriaApi { get; set; }
	
    [Parameter] 
    public CriteriaExpressionView Value { get; set; }
    
    [Parameter] public EventCallback<CriteriaExpressionView> ValueChanged { get; set; }
    
    [Parameter] public string SchemaName { get; set; }
    
    [Parameter] public string Label { get; set; }
    
    [Parameter] public bool ReadOnly { get; set; }
    
    [Parameter] public string HelperText { get; set; }
    
    [Parameter] public Variant Variant { get; set; }
    
    [Parameter] public bool Required { get; set; }

    /// <summary>
    /// Set only by OnChanged, so a required field that starts empty shows no error until the user
    /// has changed something.
    /// </summary>
    private bool touched { get; set; }

    private CriteriaSchema Schema;
    
    private ActivityMonitor activityMonitor = new ActivityMonitor();

    private string SelectedGroup = "";
    private string SelectedAttribute = "";
    
    /// <summary>
    /// Maps each grouping key to its attributes in schema order; attributes without a key land
    /// under "Uncategorised".
    /// </summary>
    private Dictionary<string, IList<AttributeSchema>> GroupedAttributes;

    private GroupedSchema GroupedSchema;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudField>(0);
        builder.AddAttribute(1, "Label", Required ? Label + "*" : Label);
        builder.AddAttribute(2, "Disabled", ReadOnly);
        builder.AddAttribute(3, "HelperText", HelperText);
        builder.AddAttribute(4, "Variant", Variant);
        // The error needs all three conditions, so a null Value alone does not flag a field that
        // is not required or not yet touched.
        builder.AddAttribute(5, "Error", Value == null && Required && touched);
        builder.AddAttribute(6, "ErrorText", "Required");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderStatus);
        builder.CloseComponent();
    }

    private void RenderStatus(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ActivityStatusView>(0);
        builder.AddAttribute(1, "Monitor", activityMonitor);
        builder.AddAttribute(2, "Loaded", (RenderFragment)RenderLoaded);
        builder.AddAttribute(3, "Loading", (RenderFragment)RenderLoading);
        builder.CloseComponent();
    }

    private void RenderLoaded(RenderTreeBuilder builder)
    {
        // With no expression, only an add button is shown; clicking it creates an empty expression
        // through ToggleNull(false).
        if (Value == null)
        {
            builder.OpenComponent<MudIconButton>(0);
            builder.AddAttribute(1, "Icon", Icons.Material.Filled.Add);
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleNull(false)));
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", "display: flex; margin: auto; ");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "criterion");

        builder.OpenElement(7, "div");
        if (GroupedSchema == null)
        {
            builder.AddMarkupContent(8, "<div>Could not build attribute groups.</div>");
        }
        else
        {
            builder.OpenComponent<CriteriaGroup>(9);
            builder.AddAttribute(10, "Criteria", Value);
            builder.AddAttribute(11, "CriteriaChanged", EventCallback.Factory.Create(this, OnChanged));
            builder.AddAttribute(12, "Schema", GroupedSchema);
            // Marks this group as the root of the tree.
            builder.AddAttribute(13, "IsAtTop", true);
            builder.AddAttribute(14, "OnDelete", EventCallback.Factory.Create<CriteriaExpressionView>(this, OnDelete));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.CloseElement();

        // The remove button clears the whole expression, but only after the confirmation dialog in
        // ToggleNull.
        builder.OpenComponent<MudIconButton>(15);
        builder.AddAttribute(16, "Icon", Icons.Material.Filled.RemoveCircle);
        builder.AddAttribute(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleNull(true)));
        builder.AddAttribute(18, "Style", "margin: auto;");
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderLoading(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSkeleton>(0);
        builder.AddAttribute(1, "Height", "20px");
        builder.CloseComponent();

        builder.OpenComponent<MudSkeleton>(2);
        builder.AddAttribute(3, "Height", "20px");
        builder.CloseComponent();

        builder.OpenComponent<MudSkeleton>(4);
        builder.AddAttribute(5, "Height", "20px");
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // The grouping runs through the same monitor handed to ActivityStatusView, which chooses
        // between the Loaded and Loading fragments.
        GroupedSchema= await activityMonitor.RunTask(BuildAttributeGroups());

        await base.OnInitializedAsync();

    }

    private async Task<GroupedSchema> BuildAttributeGroups()
    {
        Schema = await GetSchema();
        
        var groupedSchema = new Dictionary<string, IList<AttributeSchema>>();

        // Returning early keeps an empty schema away from the lookup below, where a null first key
        // would make the Dictionary indexer throw.
        if (!Schema.AvailableAttributes.Any())
        {
            Console.WriteLine("No Attributes exist for " + SchemaName);
            return new GroupedSchema(Schema, groupedSchema);
        }
        
        // Example: attributes A in "X", B with no key and C in "X" give {"X": [A, C],
        // "Uncategorised": [B]}.
        foreach (var attribute in Schema.AvailableAttributes)
        {
            var key = attribute.GroupingKey ?? "Uncategorised";
            if (!groupedSchema.ContainsKey(key))
            {
                groupedSchema[key] = new List<AttributeSchema>();
            }

            groupedSchema[key].Add(attribute);
        }

        GroupedAttributes = groupedSchema;
        // Preselects the first group and its first attribute.
        SelectedGroup = GroupedAttributes.Keys.FirstOrDefault();
        var firstAttribute = GroupedAttributes[SelectedGroup].FirstOrDefault();
        if (firstAttribute != null)
            SelectedAttribute = firstAttribute.Name;

        return new GroupedSchema(Schema, GroupedAttributes);
    }

    /// <summary>
    /// Does not await ValueChanged, so the parent callback finishes after this method returns.
    /// </summary>
    public void OnChanged()
    {
        touched = true;
        ValueChanged.InvokeAsync(Value);
    }

    private async Task<CriteriaSchema> GetSchema()
    {
        Console.WriteLine("Loading schema for: " + SchemaName);
        return await CriteriaApi.GetSchema(SchemaName);
    }

    /// <summary>
    /// When clearing, cancelling the dialog leaves Value unchanged and raises no change; adding
    /// needs no confirmation.
    /// </summary>
    private async Task ToggleNull(bool setToNull)
    {
        if (setToNull)
        {
            DialogParameters parameters = new() { { "Message", "Do you really want to delete this Criteria Expression?" } };
            
            var dialog = DialogService.Show<ConfirmCloseDialog>("Confirm Delete", parameters);
            var result = await dialog.Result;
            if (!result.Canceled)
            {
                Value = null;
                OnChanged();
            }
        }
        else
        {
            Value = new CriteriaExpressionView();
            OnChanged();
        }
    }

    /// <summary>
    /// Returns null when no attribute has that exact name.
    /// </summary>
    private AttributeSchema GetAttribute(string attributeName)
    {
        return Schema.AvailableAttributes.FirstOrDefault(attr => attr.Name == attributeName);
    }

    private void OnDelete(CriteriaExpressionView criteriaRef)
    {
        // A root without an operand list has no children to delete, so the call changes nothing
        // and raises no change.
        if (Value.Operands == null)
        {
            return;
        }

        Walk(criteriaRef, Value.Operands, Value);
        Clean(Value);
        OnChanged();
    }

    /// <summary>
    /// Removes criteriaRef from the group that directly contains it, using List.Remove, which takes
    /// out the first matching entry; otherwise it descends only into operands that are and/or
    /// groups.
    /// </summary>
    private void Walk(CriteriaExpressionView criteriaRef, List<CriteriaExpressionView> operands, CriteriaExpressionView parent)
    {
        if (parent.Operands != null && parent.Operands.Contains(criteriaRef))
        {
            parent.Operands.Remove(criteriaRef);
            return;
        }
        
        foreach (CriteriaExpressionView operand in operands)
        {
            if (IsGroup(operand) && operand.Operands != null)
            {
                Walk(criteriaRef, operand.Operands, operand);
            }
        }
    }
    
    private void Clean(CriteriaExpressionView criteria)
    {
        // Iterates the original list while removing from a copy, so the loop never modifies the
        // collection it enumerates.
        if (criteria.Operands is { } operands)
        {
            var remaining = new List<CriteriaExpressionView>(operands);
            foreach (CriteriaExpressionView operand in operands)
            {
                if (IsGroup(operand))
                {
                    // Only direct children that are already empty are dropped; a group that
                    // empties while being cleaned stays in its parent. Example: root [and[or[]]]
                    // becomes root [and[]].
                    if (operand.Operands is { } && !operand.Operands.Any())
                    {
                        remaining.Remove(operand);
                        continue;
                    }
                    Clean(operand);
                }
            }
            criteria.Operands = remaining;
        }
    }

    private bool IsGroup(CriteriaExpressionView criteria)
    {
        // A node counts as a group only with a non-null operand list and an operator of exactly
        // "and" or "or", matched case-sensitively.
        return criteria.Operands != null && (criteria.Operator == "and" || criteria.Operator == "or");
    }
}
