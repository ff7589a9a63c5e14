/*
 * Builds the option tree for a multi-level criteria menu from the component's parameters and
 * rebuilds it from scratch on initialization and on every parameter update. Each key in
 * GroupedAttributes becomes a submenu whose entries come from Schema.GroupedAttributes for that
 * key. Clicking an entry passes its AttributeSchema to AddAttribute. Fixed entries for adding a
 * group condition and, below the top level, deleting the branch follow the groups. Open and close
 * go through the MultiMenu reference.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Olympic.Modules.CriteriaBuilder.Schema;
using ZenlaNia.Core.Essentials.Client.Components.Common;

namespace ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder;

public partial class CriteriaMenu
{
    private ElementReference parentElement;

    [Parameter]
    public List<string>? GroupedAttributes { get; set; }
    [Parameter]
    public ZenlaNia.Core.Shared.Criteria.GroupedSchema? Schema { get; set; }
    [Parameter]
    public bool IsAtTop { get; set; }
    [Parameter]
    public Action DeleteBranch { get; set; }
    [Parameter]
    public Action AddGroupOperator { get; set; }

    [Parameter]
    public Action<AttributeSchema> AddAttribute { get; set; }

    private MudMenu? mainMenu { get; set; }
    private MultiMenu? multiMenu { get; set; }
    private List<MultiMenuOption>? menuOptions { get; set; }

    private bool isOpen = false;
    private bool isLoading = true;


    protected override void OnParametersSet()
    {
        UpdateOptions();
        base.OnParametersSet();
    }

    protected override void OnInitialized()
    {
        UpdateOptions();
        base.OnInitialized();
    }

    protected override void OnAfterRender(bool firstRender)
    {

        // isLoading is cleared only once, after the first render, and StateHasChanged forces a
        // second render so the markup can reflect the loaded state.
        if (firstRender && isLoading)
        {
            isLoading = false;
            StateHasChanged();
        }

        base.OnAfterRender(firstRender);
    }

    private void OpenMenu()
    {
        // multiMenu is dereferenced with !, so it must already be assigned when OpenMenu or
        // CloseMenu runs.
        multiMenu!.Open();
        isOpen = true;
        StateHasChanged();
    }

    private void CloseMenu()
    {
        multiMenu!.CloseCallback(null);
        isOpen = false;
        StateHasChanged();
    }



    /// <summary>
    /// Replaces menuOptions with a new list on each call. GroupedAttributes and Schema must both be
    /// non-null here, or the loop and lookup throw.
    /// </summary>
    private void UpdateOptions()
    {
        menuOptions = new List<MultiMenuOption>();
        foreach (var key in GroupedAttributes)
        {
            var option = new MultiMenuOption()
            {
                Name = key,
                Options = Schema.GroupedAttributes[key].Select(a => new MultiMenuOption()
                {
                    Name = a.Name,
                    OnClickCallback = () => { this.AddAttribute(a); },
                }).ToList()
            };
            menuOptions.Add(option);
        }

        // Appended after the attribute groups so it always appears last among them, regardless of
        // how many groups there are.
        menuOptions.Add(new MultiMenuOption()
        {
            Name = "Add Group Condition",
            OnClickCallback = this.AddGroupOperator

        });

        // The top-level menu gets no delete entry, so the root branch cannot be removed from here.
        if (!IsAtTop)
        {
            menuOptions.Add(new MultiMenuOption()
            {
                Name = "Delete Branch",
                OnClickCallback = this.DeleteBranch,
                Color = Color.Error
            });
        }

        StateHasChanged();
    }
}
