/*
 * Tests MagicForm<Offer> against an in-memory Offer. Get, Create and Update append to _calls, so
 * tests can check which operations ran and in what order. RenderForm renders the providers tree
 * first and keeps it in _providers, because the leave-page confirmation dialog appears there. A
 * non-empty key loads the item and saves through Update, while a null or empty key saves through
 * Create. Navigation back shows up as JS interop calls to history.go.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.Essentials.Client.Startup;
using ZenlaNia.Core.ExperienceGroupsModule.Shared;
using ZenlaNia.Core.FieldProviderPattern;
using ZenlaNia.Core.Shared.Criteria;

namespace ZenlaNia.Core.Essentials.Client.Tests;

public class MagicFormTests : MudTestContext
{
    private readonly Offer _stored = new();
    private readonly List<string> _calls = new();

    public MagicFormTests()
    {
        Services.AddMudBlazorFieldHandlers();
        Services.AddSingleton<ICriteriaApi, SchemaApi>();
        Services.AddSingleton<IExperienceGroupsManagementApi, ExperienceGroupsApi>();
    }

    /// <summary>
    /// Set by every RenderForm call before any test reads it.
    /// </summary>
    private IRenderedComponent<Bunit.Rendering.ContainerFragment> _providers = null!;

    private IRenderedComponent<MagicForm<Offer>> RenderForm(string? key, RenderFragment? childContent = null)
    {
        _providers = RenderProviders();
        return Render<MagicForm<Offer>>(p => p
            .Add(x => x.Key, key)
            .Add(x => x.FieldProvider, new FieldProvider<Offer>())
            .Add(x => x.Get, () => { _calls.Add("Get"); return Task.FromResult(_stored); })
            .Add(x => x.Create, offer => { _calls.Add("Create:" + offer.Name); return Task.FromResult(offer); })
            .Add(x => x.Update, offer => { _calls.Add("Update:" + offer.Name); return Task.FromResult(offer); })
            .Add(x => x.ChildContent, childContent));
    }

    [Fact]
    public void Edits_a_loaded_item_with_an_editor_per_property_and_saves_it()
    {
        var cut = RenderForm("7");

        // Waiting for Gold, the name of group g1 in ExperienceGroupIds, lets the form's
        // asynchronous loads finish before anything is counted.
        cut.WaitForAssertion(() => Assert.Contains("Gold", cut.Markup));
        Assert.DoesNotContain("No field editor handler registered", cut.Markup);
        // 13 layout cells, one for each of Offer's 13 properties.
        Assert.Equal(13, cut.FindAll("form > div > div").Count);
        Assert.NotEmpty(cut.FindComponents<MudSelect<DayOfWeek>>());
        Assert.Single(cut.FindAll(".html-editor"));
        Assert.Single(cut.FindAll(".markdown-editor"));

        cut.FindComponents<MudTextField<string>>().First(f => f.Instance.Label == "Name").Find("input").Input("Summer");
        // The editor writes straight into the item Get returned, before any save.
        Assert.Equal("Summer", _stored.Name);

        cut.FindAll("button").Single(b => b.TextContent == "Save").Click();
        Assert.Equal(new[] { "Get", "Update:Summer" }, _calls);
        // Save calls Update with the edited name and then shows a snackbar naming the key 7.
        Assert.Contains(Services.GetRequiredService<ISnackbar>().ShownSnackbars, s => s.Message == "Saved Changes for 7");
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    public void Without_a_key_creates_a_new_item_and_goes_back(string? key)
    {
        var cut = RenderForm(key);

        cut.FindAll("button").Single(b => b.TextContent == "Save").Click();

        Assert.Equal(new[] { "Create:Spring" }, _calls);
        Assert.Contains(Services.GetRequiredService<ISnackbar>().ShownSnackbars, s => s.Message == "Successfully Created Offer");
        // After a create the form navigates back through history.go.
        JSInterop.VerifyInvoke("history.go");
    }

    [Fact]
    public void A_required_field_left_empty_stops_the_save()
    {
        var cut = RenderForm("7");

        cut.FindComponents<MudTextField<string>>().First(f => f.Instance.Label == "Name").Find("input").Input("");
        cut.FindAll("button").Single(b => b.TextContent == "Save").Click();

        // Only Get ran, so the Required attribute on Name blocked Update, and its message appears
        // in the validation summary.
        Assert.Equal(new[] { "Get" }, _calls);
        Assert.Contains("The Name field is required.", cut.Find(".validation-errors").TextContent);
    }

    [Fact]
    public void Back_asks_first_when_there_are_unsaved_changes()
    {
        var cut = RenderForm("7");
        cut.FindAll("button").Single(b => b.TextContent == "Back").Click();
        JSInterop.VerifyInvoke("history.go");

        cut.FindComponents<MudTextField<string>>().First(f => f.Instance.Label == "Name").Find("input").Input("Summer");
        cut.FindAll("button").Single(b => b.TextContent == "Back").Click();

        _providers.WaitForAssertion(() => Assert.Contains("Are you sure you want to leave this page?", _providers.Markup));
        // After an edit, Back first shows the confirm dialog, and history.go has still been called
        // only once. Confirm makes the second call.
        JSInterop.VerifyInvoke("history.go", 1);
        _providers.FindAll("button").Single(b => b.TextContent == "Confirm").Click();
        cut.WaitForAssertion(() => JSInterop.VerifyInvoke("history.go", 2));
    }

    [Fact]
    public async Task Declared_fields_and_sections_shape_the_form()
    {
        // Declared children shape the form: Quantity gets its own template, Active is hidden, and
        // a Section titled Timing gathers Starts and Duration in a tab.
        var cut = RenderForm("7", builder =>
        {
            builder.OpenComponent<Field<Offer>>(0);
            builder.AddAttribute(1, "Key", "Quantity");
            builder.AddAttribute(2, "ChildContent", (RenderFragment<Offer>)(offer => b => b.AddMarkupContent(0, $"<em>{offer.Quantity} left</em>")));
            builder.CloseComponent();
            builder.OpenComponent<Field<Offer>>(3);
            builder.AddAttribute(4, "Key", "Active");
            builder.AddAttribute(5, "Visible", false);
            builder.CloseComponent();
            builder.OpenComponent<Section<Offer>>(6);
            builder.AddAttribute(7, "Title", "Timing");
            builder.AddAttribute(8, "Show", "Starts, Duration");
            builder.CloseComponent();
        });

        // The second pass runs after Redraw and checks that the layout is rebuilt the same way,
        // with no duplicated fields or sections.
        for (var pass = 0; pass < 2; pass++)
        {
            Assert.Equal("3 left", cut.Find("em").TextContent);
            Assert.Equal("Timing", cut.Find(".mud-tab").TextContent.Trim());
            // 13 properties, minus the hidden Active and the two moved into Timing, leave 10 cells
            // in the main form, and the section's form holds 2.
            Assert.Equal(10, cut.FindAll("form").First().QuerySelectorAll("form > div > div").Length);
            Assert.Equal(2, cut.FindAll("form")[1].QuerySelectorAll("form > div > div").Length);
            await cut.InvokeAsync(() => cut.Instance.Redraw());
        }
    }

    /// <summary>
    /// Has no properties, so the declared Note field is the only field.
    /// </summary>
    public class Blank
    {
    }

    [Fact]
    public void A_model_without_properties_shows_its_declared_fields()
    {
        RenderProviders();
        var cut = Render<MagicForm<Blank>>(p => p
            .Add(x => x.Key, "1")
            .Add(x => x.FieldProvider, new FieldProvider<Blank>())
            .Add(x => x.Get, async () => { await Task.Yield(); return new Blank(); })
            .Add(x => x.Create, Task.FromResult)
            .Add(x => x.Update, Task.FromResult)
            .AddChildContent<Field<Blank>>(f => f.Add(x => x.Key, "Note").Add(x => x.SizeHint, FieldSizeHint.Default).Add(x => x.ChildContent, _ => "<em>a note</em>")));

        cut.WaitForAssertion(() => Assert.Equal("a note", cut.Find("em").TextContent));
    }
}
