/*
 * Shows a list of string keys as closable chips with an add menu, inside a labelled field that can
 * flag an empty required list. Keys can be mapped to display names through parallel LookupKeys and
 * LookupValues lists, which are either passed in or built during initialisation from the
 * experience groups that LoadData returns. Adding from the menu or closing a chip mutates List in
 * place, marks the field touched and raises ListChanged with that same list. Chip and menu text
 * use display names, so both paths map back to keys before they change List.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ZenlaNia.Core.ExperienceGroupsModule.Data;
using ZenlaNia.Core.Shared.Client.StateManagement;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers;


public class MagicChipSet : ComponentBase
{

    [Parameter]
    public List<string> List { get; set; }

    [Parameter]
    public EventCallback<List<string>> ListChanged { get; set; }
    public void EmitListChanged() => ListChanged.InvokeAsync(List);

    [Parameter]
    public Func<Task<List<ExperienceGroup>>>? LoadData { get; set; }

    [Parameter]
    public List<string>? LookupKeys { get; set; }
    [Parameter]
    public List<string>? LookupValues { get; set; }

    [Parameter]
    public string? Label { get; set; }

    [Parameter]
    public bool ReadOnly { get; set; }

    [Parameter]
    public string? HelperText { get; set; }

    [Parameter]
    public Variant Variant { get; set; }

    [Parameter]
    public bool Required { get; set; }

    /// <summary>
    /// The monitor is given the Initialise task in OnInitializedAsync and is passed to
    /// ActivityStatusView, which also receives the Loaded and Loading fragments below.
    /// </summary>
    private ActivityMonitor activityMonitor = new ActivityMonitor();

    /// <summary>
    /// Starts false so that a required but empty list is not flagged as an error on first display;
    /// only Add and Closed set it.
    /// </summary>
    private bool touched { get; set; } = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ActivityStatusView>(0);
        builder.AddAttribute(1, "Monitor", this.activityMonitor);
        builder.AddAttribute(2, "Loaded", (RenderFragment)(loadedBuilder =>
        {
            loadedBuilder.OpenComponent<MudField>(3);
            loadedBuilder.AddAttribute(4, "Label", Required ? Label + "*" : Label);
            loadedBuilder.AddAttribute(5, "Disabled", ReadOnly);
            loadedBuilder.AddAttribute(6, "HelperText", HelperText);
            loadedBuilder.AddAttribute(7, "Variant", Variant);
            // Error shows only after the user has added or removed an item.
            loadedBuilder.AddAttribute(8, "Error", List.Count == 0 && Required && touched);
            loadedBuilder.AddAttribute(9, "ErrorText", "Required");
            loadedBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenElement(11, "div");
                fieldBuilder.AddAttribute(12, "style", "display: flex; flex-direction: row; margin: auto");

                fieldBuilder.OpenComponent<MudChipSet<string>>(13);
                fieldBuilder.AddAttribute(14, "AllClosable", true);
                // Closing a chip passes the chip itself; Closed reads its display text and maps it
                // back to a key.
                fieldBuilder.AddAttribute(15, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, Closed));
                fieldBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(chipBuilder =>
                {
                    // Each stored key is mapped to its display name. A key missing from LookupKeys
                    // shows as itself.
                    foreach (var chipText in List.Select(s => MapToDisplayValue(s)))
                    {
                        chipBuilder.OpenComponent<MudChip<string>>(17);
                        chipBuilder.AddAttribute(18, "Text", chipText);
                        chipBuilder.CloseComponent();
                    }
                }));
                fieldBuilder.CloseComponent();

                fieldBuilder.AddMarkupContent(19, "\r\n                ");

                fieldBuilder.OpenComponent<MudMenu>(20);
                fieldBuilder.AddAttribute(21, "Icon", Icons.Material.Filled.Add);
                fieldBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(menuBuilder =>
                {
                    // The check sits inside the menu content fragment, so it runs when that
                    // fragment is rendered rather than in OnInitializedAsync.
                    if (LookupKeys == null)
                    {
                        throw new Exception("MagicChipSet does not yet handle empty lookup key lists.");
                    }

                    // Menu entries use display names when LookupValues is given and raw keys
                    // otherwise, and an entry is hidden when its key is already in List. Example:
                    // keys [g1, g2], values [Admins, Users] and List [g1] give one entry, Users.
                    foreach (var item in LookupValues ?? LookupKeys)
                    {
                        if (!List.Contains(MapToListValue(item)))
                        {
                            menuBuilder.OpenComponent<MudMenuItem>(23);
                            menuBuilder.AddAttribute(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Add(item)));
                            menuBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(itemBuilder =>
                            {
                                itemBuilder.AddContent(26, item);
                            }));
                            menuBuilder.CloseComponent();
                        }
                    }
                }));
                fieldBuilder.CloseComponent();

                fieldBuilder.CloseElement();
            }));
            loadedBuilder.CloseComponent();
        }));
        builder.AddAttribute(27, "Loading", (RenderFragment)(loadingBuilder =>
        {
            loadingBuilder.OpenComponent<MudSkeleton>(28);
            loadingBuilder.AddAttribute(29, "Height", "20px");
            loadingBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Add and Closed mutate List in place, so a null list is rejected up front.
        if (List is null)
        {
            throw new Exception("MagicChipSet requires an input value to display.");
        }

        if (LoadData is not null)
        {
            await this.activityMonitor.RunTask(Initialise());
        }

        // Runs after LoadData, so lists built by Initialise, which fills both together, pass this
        // check.
        if (LookupValues is not null && LookupKeys == null)
        {
            throw new Exception("MagicChipSet requires a LookupList IF LookupDisplayList is provided.");
        }

        await base.OnInitializedAsync();
    }

    public async Task Initialise()
    {
        var experienceGroups = await this.LoadData!();

        // A null result leaves any LookupKeys and LookupValues passed as parameters unchanged.
        if (experienceGroups is not null)
        {
            this.LookupKeys = experienceGroups.Select(experienceGroup => experienceGroup.Id).ToList();
            this.LookupValues = experienceGroups.Select(experienceGroup => experienceGroup.Name).ToList();
        }
    }

    public void Add(string item)
    {
        // Menu items carry display names, so the item is mapped back to its key before it is
        // stored; an item with no match is stored as given.
        List.Add(MapToListValue(item));
        touched = true;
        EmitListChanged();
    }

    public void Closed(MudChip<string> chip)
    {
        // List.Remove drops only the first equal entry, so with a duplicated key one close removes
        // one copy.
        List.Remove(MapToListValue(chip.Text));
        touched = true;
        EmitListChanged();
    }


    /// <summary>
    /// Both mappers rely on LookupKeys and LookupValues being parallel lists of equal length. An
    /// empty LookupValues disables mapping, and an item missing from the lookups maps to itself.
    /// </summary>
    public string MapToDisplayValue(string item)
    {
        if (LookupValues is not null && LookupValues.Any() && LookupKeys.Contains(item))
        {
            return LookupValues[LookupKeys.IndexOf(item)];
        }
        return item;
    }

    /// <summary>
    /// Works in reverse of MapToDisplayValue: it finds the display name and returns the key at the
    /// same index. With the lists above, Users gives g2.
    /// </summary>
    public string MapToListValue(string item)
    {
        if (LookupValues is not null && LookupValues.Any() && LookupValues.Contains(item))
        {
            return LookupKeys[LookupValues.IndexOf(item)];
        }
        return item;
    }
}
