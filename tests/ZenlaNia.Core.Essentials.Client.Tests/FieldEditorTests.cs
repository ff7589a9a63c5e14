/*
 * Renders forms and single field editors with bUnit, drives them through DOM events or by invoking
 * their callbacks on the renderer's dispatcher, and asserts what was written back to the bound
 * object. Most tests first call the inherited RenderProviders, because dialogs and menus render
 * into that separate tree. Each test registers its own handlers: the Bootstrap set for
 * MudlessForm, or the MudBlazor set for MagicForm, along with the criteria and experience-group
 * APIs where editors load a schema or group names.
 */
using System.ComponentModel.DataAnnotations;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;
using ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers;
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.MudBlazorFields;
using ZenlaNia.Core.Essentials.Client.Startup;
using ZenlaNia.Core.ExperienceGroupsModule.Shared;
using ZenlaNia.Core.FieldProviderPattern;
using ZenlaNia.Core.Shared.Criteria;

namespace ZenlaNia.Core.Essentials.Client.Tests;

public class FieldEditorTests : MudTestContext
{
    /// <summary>
    /// Model for the MudlessForm test. The UIHint and AllowedValues on Tier make it render as a
    /// select with exactly the options Low and High.
    /// </summary>
    public class Plain
    {
        public string Name { get; set; } = "";
        public int Quantity { get; set; }
        public DateTime Starts { get; set; }
        public bool Active { get; set; }
        [UIHint("SelectContentFormat"), AllowedValues("Low", "High")]
        public string Tier { get; set; } = "Low";
    }

    [Fact]
    public void MudlessForm_edits_through_the_bootstrap_inputs()
    {
        Services.AddBootstrapFieldHandlers();
        var plain = new Plain { Starts = new DateTime(2027, 1, 5), Active = true };
        Plain? updated = null;
        // Update stores the item it receives in updated, so the test can check that the form saves
        // the same instance Get returned.
        var cut = Render<MudlessForm<Plain>>(p => p
            .Add(x => x.Key, "1")
            .Add(x => x.FieldProvider, new FieldProvider<Plain>())
            .Add(x => x.Get, () => Task.FromResult(plain))
            .Add(x => x.Create, Task.FromResult)
            .Add(x => x.Update, item => Task.FromResult(updated = item))
            .AddChildContent<Section<Plain>>(s => s.Add(x => x.Title, "Schedule").Add(x => x.Show, "Starts, Active")));

        // The datetime-local value has the yyyy-MM-ddTHH:mm shape, so midnight on 5 January 2027
        // reads 2027-01-05T00:00. Single checks that Starts renders once even though the Section
        // also names it.
        Assert.Equal("2027-01-05T00:00", Assert.Single(cut.FindAll("input#Starts")).GetAttribute("value"));
        Assert.True(Assert.Single(cut.FindAll("input#Active")).HasAttribute("checked"));
        cut.Find("input#Name").Change("Ada");
        cut.Find("input#Quantity").Change("42");
        cut.Find("input#Starts").Change("2024-05-03T14:30");
        // Change(false) unchecks the box, and the checked assertion below shows that the re-render
        // reflects it.
        cut.Find("input#Active").Change(false);
        cut.Find("select#Tier").Change("High");
        Assert.Equal(new[] { "Low", "High" }, cut.FindAll("select#Tier option").Select(o => o.TextContent));
        Assert.False(cut.Find("input#Active").HasAttribute("checked"));
        // Save calls Update. The tuple then checks that each edit was parsed into its property's
        // type: the text 42 into int 42, and the datetime-local text into a DateTime with zero
        // seconds.
        cut.FindAll("button").Single(b => b.TextContent == "Save").Click();

        Assert.Same(plain, updated);
        Assert.Equal(("Ada", 42, new DateTime(2024, 5, 3, 14, 30, 0), false, "High"), (plain.Name, plain.Quantity, plain.Starts, plain.Active, plain.Tier));
    }

    [Fact]
    public async Task The_mud_editors_write_back_to_the_item()
    {
        Services.AddMudBlazorFieldHandlers();
        Services.AddSingleton<ICriteriaApi, SchemaApi>();
        Services.AddSingleton<IExperienceGroupsManagementApi, ExperienceGroupsApi>();
        RenderProviders();
        var offer = new Offer();
        var cut = Render<MagicForm<Offer>>(p => p
            .Add(x => x.Key, "1")
            .Add(x => x.FieldProvider, new FieldProvider<Offer>())
            .Add(x => x.Get, () => Task.FromResult(offer))
            .Add(x => x.Create, Task.FromResult)
            .Add(x => x.Update, Task.FromResult));

        // Drives the first MudSelect of type T by invoking its ValueChanged as a choice would. T
        // selects the enum, bool or string select.
        async Task Choose<T>(T value) where T : notnull
        {
            var select = cut.FindComponents<MudSelect<T>>().First();
            await select.InvokeAsync(() => select.Instance.ValueChanged.InvokeAsync(value));
        }

        cut.FindComponent<MudTextField<int>>().Find("input").Input("42");
        cut.FindComponent<MudTextField<decimal>>().Find("input").Input("12.5");
        await Choose(DayOfWeek.Monday);
        await Choose(true);
        await Choose("High");
        // The CriteriaBuilder may appear only after a later render, so the test waits for it.
        // Clicking its first button leaves an expression with operator and in Audience.
        cut.WaitForAssertion(() => Assert.Single(cut.FindComponents<CriteriaBuilder>()));
        await cut.FindComponent<CriteriaBuilder>().Find("button").ClickAsync(new());

        Assert.Equal((42, 12.5m, DayOfWeek.Monday, true, "High"), (offer.Quantity, offer.Price, offer.Day, offer.Active, offer.Tier));
        Assert.Equal("and", Assert.IsType<CriteriaExpressionView>(offer.Audience).Operator);
    }

    [Fact]
    public async Task MagicDateTime_joins_date_and_time_and_clears_a_nullable_value()
    {
        RenderProviders();
        var values = new List<DateTime?>();
        var cut = Render<MagicDateTime>(p => p
            .Add(x => x.Value, new DateTime(2024, 5, 3, 14, 30, 0))
            .Add(x => x.ValueChanged, values.Add)
            .Add(x => x.TimeEnabled, true)
            .Add(x => x.NullableEnabled, true));

        // The new date keeps the earlier 14:30 time of day, the new time keeps the new date, and
        // the last icon button clears the value to null because NullableEnabled is set.
        var date = cut.FindComponent<MudDatePicker>();
        await date.InvokeAsync(() => date.Instance.DateChanged.InvokeAsync(new DateTime(2024, 6, 1)));
        var time = cut.FindComponent<MudTimePicker>();
        await time.InvokeAsync(() => time.Instance.TimeChanged.InvokeAsync(new TimeSpan(9, 15, 0)));
        cut.FindComponents<MudIconButton>().Last().Find("button").Click();

        // Distinct collapses repeated notifications, so only the three distinct values are
        // compared, in order.
        Assert.Equal(new DateTime?[] { new DateTime(2024, 6, 1, 14, 30, 0), new DateTime(2024, 6, 1, 9, 15, 0), null }, values.Distinct());

        // After a re-render with a new Value, a later time change must build on it: 9:15 joins 2
        // January 2025, not the earlier 1 June.
        cut.Render(p => p.Add(x => x.Value, new DateTime(2025, 1, 2, 8, 0, 0)));
        await time.InvokeAsync(() => time.Instance.TimeChanged.InvokeAsync(new TimeSpan(9, 15, 0)));
        Assert.Equal(new DateTime(2025, 1, 2, 9, 15, 0), values.Last());
    }

    [Fact]
    public async Task A_date_with_an_offset_is_written_back_with_that_offset()
    {
        RenderProviders();
        DateTimeOffset? stored = new DateTimeOffset(2024, 5, 3, 10, 0, 0, TimeSpan.FromHours(5));
        // Calls the handler's render fragment directly, with a getter and setter over a local
        // DateTimeOffset and no form around it.
        var cut = Render(new DateTimeFieldHandler().GetRenderFragment(new Field<Offer> { Key = "At", DisplayName = "At", Type = typeof(DateTimeOffset) }, new(), () => stored!, value => stored = (DateTimeOffset?)value));

        var picker = cut.FindComponent<MagicDateTime>();
        // The picker reports a plain 11:00 DateTime. The setter must receive 11:00 with the stored
        // +05:00 offset kept, not a time converted to another offset.
        await picker.InvokeAsync(() => picker.Instance.ValueChanged.InvokeAsync(new DateTime(2024, 5, 3, 11, 0, 0)));

        Assert.Equal((new DateTime(2024, 5, 3, 11, 0, 0), TimeSpan.FromHours(5)), (stored!.Value.DateTime, stored.Value.Offset));
    }

    [Fact]
    public void MagicTimeSpan_saves_the_dialog_values()
    {
        var providers = RenderProviders();
        TimeSpan? saved = null;
        var cut = Render<MagicTimeSpan>(p => p
            .Add(x => x.Value, new TimeSpan(1, 2, 3, 4))
            .Add(x => x.ValueChanged, value => saved = value)
            .Add(x => x.Label, "Duration"));
        // 1 day, 2 hours, 3 minutes and 4 seconds is shown in d h m s form.
        Assert.Contains("1d 2h 3m 4s", cut.Markup);

        cut.Find(".mud-input-adornment button").Click();
        providers.WaitForAssertion(() => Assert.Equal(4, providers.FindAll(".mud-dialog input").Count));
        // The second of the four dialog inputs holds the hours, so setting it to 5 turns
        // 1.02:03:04 into 1.05:03:04 on Save.
        providers.FindAll(".mud-dialog input")[1].Change("5");
        providers.FindAll(".mud-dialog button").Single(b => b.TextContent == "Save").Click();

        Assert.Equal(new TimeSpan(1, 5, 3, 4), saved);
    }

    [Fact]
    public async Task MagicChipSet_shows_names_and_stores_ids()
    {
        var providers = RenderProviders();
        var ids = new List<string> { "g1", "gone" };
        var changes = new List<string>();
        var cut = Render<MagicChipSet>(p => p
            .Add(x => x.List, ids)
            .Add(x => x.ListChanged, list => changes.Add(string.Join(",", list)))
            .Add(x => x.LoadData, async () => (await new ExperienceGroupsApi().List(new())).Content));

        // gone matches no loaded group, so its chip shows the raw id, while g1 shows the group
        // name Gold.
        Assert.Equal(new[] { "Gold", "gone" }, cut.FindAll(".mud-chip").Select(c => c.TextContent.Trim()));
        // Choosing Silver appends g2, and each close click then removes the first chip.
        // ListChanged receives the whole list each time, giving g1,gone,g2 then gone,g2 then g2.
        await cut.Find(".mud-menu button").ClickAsync(new());
        await providers.FindAll(".mud-list-item").Single(i => i.TextContent.Contains("Silver")).ClickAsync(new());
        await cut.FindAll(".mud-chip-close-button")[0].ClickAsync(new());
        await cut.FindAll(".mud-chip-close-button")[0].ClickAsync(new());

        Assert.Equal(new[] { "g1,gone,g2", "gone,g2", "g2" }, changes);
    }

    [Fact]
    public async Task The_html_and_markdown_editors_start_their_scripts_and_hand_edits_back()
    {
        var edits = new List<string>();
        var html = Render<HtmlEditor>(p => p.Add(x => x.Value, "<b>hi</b>").Add(x => x.ValueChanged, edits.Add));
        var markdown = Render<MarkdownEditor>(p => p.Add(x => x.Value, "*hi*").Add(x => x.ValueChanged, edits.Add));

        // Each editor first injects its script and then creates its editor, passing the starting
        // value as the second argument.
        JSInterop.VerifyInvoke("injectHtmlEditor");
        Assert.Equal("<b>hi</b>", JSInterop.VerifyInvoke("createHtmlEditor").Arguments[1]);
        JSInterop.VerifyInvoke("injectMde");
        Assert.Equal("*hi*", JSInterop.VerifyInvoke("createMde").Arguments[1]);
        // Calling UpdateValue directly passes each edit unchanged to ValueChanged.
        await html.InvokeAsync(() => html.Instance.UpdateValue("<i>new</i>"));
        await markdown.InvokeAsync(() => markdown.Instance.UpdateValue("_new_"));

        Assert.Equal(new[] { "<i>new</i>", "_new_" }, edits);
        // The container holds the initial value as markup, not as escaped text.
        Assert.Contains("<b>hi</b>", html.Find(".html-editor").InnerHtml);
    }
}
