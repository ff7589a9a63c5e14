/*
 * Drives five components through bUnit: ChipInput's add and remove callbacks, MultiMenu's single
 * open submenu, ClickHandlerContainer's JS registration and focus check, the confirm and leave
 * dialogs, and TopSearch's route lookup and navigation. Each test renders on its own, and the
 * tests share no state. Components that open popovers or dialogs need MudBlazor's providers to be
 * rendered before them.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;
using ZenlaNia.Core.Essentials.Client.Components.ChipInput;
using ZenlaNia.Core.Essentials.Client.Components.Common;
using ZenlaNia.Core.Essentials.Client.Components.Dialogs;
using ZenlaNia.Core.Essentials.Client.Components.TopSearch;
using ZenlaNia.Core.Shared.ClientModuleConfiguration;
using ClickHandlerContainer = Trader.Core.Essentials.Client.ClickHandlerContainer;

namespace ZenlaNia.Core.Essentials.Client.Tests;

public class MenuAndDialogTests : MudTestContext
{
    [Fact]
    public void ChipInput_adds_a_new_tag_on_enter_and_removes_a_closed_chip()
    {
        // The callbacks change this list directly, so the assertions read it instead of the
        // component.
        var tags = new List<string> { "gold" };
        var cut = Render<ChipInput>(p => p
            .Add(x => x.Tags, tags)
            .Add(x => x.TagAdded, tags.Add)
            .Add(x => x.TagRemoved, tag => tags.Remove(tag)));

        // Sets the input's text, then sends a key down with the given key code, the way a user
        // finishes typing.
        void Type(string text, string key)
        {
            cut.Find("input.chip-input__input").Input(text);
            cut.Find("input.chip-input__input").KeyDown(new KeyboardEventArgs { Code = key });
        }

        // " silver " is trimmed and added; "gold" is already a tag and is not added again; KeyA
        // does not commit "bronze"; blank text is ignored; Tab commits "copper" just as Enter
        // does.
        Type(" silver ", "Enter");
        Type("gold", "Enter");
        Type("bronze", "KeyA");
        Type("  ", "Tab");
        Type("copper", "Tab");
        Assert.Equal(new[] { "gold", "silver", "copper" }, tags);

        // The list changed outside the component, so a render is needed before the chips for the
        // new tags exist.
        cut.Render();
        cut.FindAll(".mud-chip-close-button")[0].Click();
        Assert.Equal(new[] { "silver", "copper" }, tags);
    }

    [Fact]
    public void MultiMenu_opens_one_submenu_at_a_time_and_closes_after_an_action()
    {
        var picked = new List<string>();
        var cut = Render<MultiMenu>(p => p
            .Add(x => x.IsOpened, true)
            .Add(x => x.Options, new List<MultiMenuOption>
            {
                new() { Name = "Fruit", Options = new() { new() { Name = "Pear", OnClickCallback = () => picked.Add("Pear") } } },
                new() { Name = "Veg", Options = new() { new() { Name = "Kale", OnClickCallback = () => picked.Add("Kale") } } }
            }));

        // Opening "Fruit" shows its submenu with Pear.
        cut.FindAll(".mud-list-item")[0].Click();
        cut.WaitForAssertion(() => Assert.Contains("Pear", cut.Find(".multimenu__submenu").TextContent));

        // Clicking "Veg" replaces Fruit's submenu, because only one submenu stays open at a time.
        cut.FindAll(".mud-list-item").Single(i => i.TextContent.Contains("Veg")).Click();
        cut.WaitForAssertion(() => Assert.Equal("Kale", cut.Find(".multimenu__submenu").TextContent.Trim()));

        // A second click on the open item closes its submenu, and a third click opens it again.
        cut.FindAll(".mud-list-item").Single(i => i.TextContent.Contains("Veg")).Click();
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".multimenu__submenu")));
        cut.FindAll(".mud-list-item").Single(i => i.TextContent.Contains("Veg")).Click();
        cut.WaitForAssertion(() => Assert.Equal("Kale", cut.Find(".multimenu__submenu").TextContent.Trim()));

        // Picking a leaf option runs its callback and closes the whole menu, not just the submenu.
        cut.FindAll(".mud-list-item").Single(i => i.TextContent.Contains("Kale")).Click();
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".multimenu__menu")));
        Assert.Equal(new[] { "Kale" }, picked);
    }

    [Fact]
    public void ClickHandlerContainer_registers_its_element_and_reports_a_click_out_only_in_focus()
    {
        // Sets up the component's JS module at its static-asset path, so the call to it can be
        // checked.
        var module = JSInterop.SetupModule("/_content/ZenlaNia.Core.Essentials.Client/Components/Common/ClickHandlerContainer.razor.js");
        var clicksOut = 0;
        var cut = Render<ClickHandlerContainer>(p => p.Add(x => x.OnClickOut, () => clicksOut++).Add(x => x.InFocus, false));

        var id = cut.Find(".click-handler-container").Id;
        // The container registers its own element id with the module's outside-click handler.
        Assert.Equal(id, module.VerifyInvoke("addOutsideClickHandler").Arguments[0]);

        // While out of focus an outside click is ignored; after the re-render puts it in focus,
        // the second click is reported, so the count is 1.
        cut.Instance.InvokeOutsideClickHandler();
        cut.Render(p => p.Add(x => x.InFocus, true));
        cut.Instance.InvokeOutsideClickHandler();
        Assert.Equal(1, clicksOut);
    }

    [Fact]
    public async Task The_dialogs_confirm_with_true_and_cancel()
    {
        var providers = RenderProviders();
        var dialogs = Services.GetRequiredService<IDialogService>();

        // ShowAsync runs through the provider's dispatcher because it renders into the dialog
        // provider.
        var delete = await providers.InvokeAsync(() => dialogs.ShowAsync<ConfirmCloseDialog>("Confirm Delete", new DialogParameters { { "Message", "Delete it?" } }));
        Assert.Contains("Delete it?", providers.Find(".mud-dialog-content").TextContent);
        providers.FindAll("button").Single(b => b.TextContent == "Delete").Click();
        // The confirm dialog's Delete button closes the dialog with true as its data.
        Assert.Equal(true, (await delete.Result)!.Data);

        // In the leave dialog, "Keep Editing" closes it as cancelled.
        var leave = await providers.InvokeAsync(() => dialogs.ShowAsync<SaveChangesDialog>("Go Back"));
        providers.FindAll("button").Single(b => b.TextContent == "Keep Editing").Click();
        Assert.True((await leave.Result)!.Canceled);
    }

    [Fact]
    public async Task TopSearch_finds_routes_by_name_or_tag_and_navigates()
    {
        // Both routes carry the "sales" tag, but "Draft" has an empty Route.
        Services.AddScoped<IEnumerable<ClientManagementRoute>>(_ => new[]
        {
            new ClientManagementRoute { Name = "Orders", Route = "/orders", Tags = { "sales" } },
            new ClientManagementRoute { Name = "Draft", Route = "", Tags = { "sales" } }
        });
        RenderProviders();
        var search = Render<TopSearch>().FindComponent<MudAutocomplete<string>>();

        // Matching ignores case and looks at tags as well as names. "Draft" never appears even
        // though its tag matches, and blank text returns nothing.
        Assert.Equal(new[] { "Orders" }, await search.Instance.SearchFunc("SAL", CancellationToken.None));
        Assert.Equal(new[] { "Orders" }, await search.Instance.SearchFunc("ord", CancellationToken.None));
        Assert.Empty(await search.Instance.SearchFunc(" ", CancellationToken.None));

        // Choosing a name navigates to that route's address.
        await search.InvokeAsync(() => search.Instance.ValueChanged.InvokeAsync("Orders"));
        Assert.Equal("http://localhost/orders", Services.GetRequiredService<NavigationManager>().Uri);
    }
}
