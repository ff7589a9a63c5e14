/*
 * Drives the criteria builder through its rendered markup against a fake schema API. Each test
 * renders it for the schema "offers" and records every ValueChanged call. It then picks menu
 * entries, edits inputs or deletes parts, and checks the expression tree, which the component
 * edits in place. Dialogs such as the delete confirmation appear in the separately rendered
 * providers, not in the builder.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;
using ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder;
using ZenlaNia.Core.Shared.Criteria;

namespace ZenlaNia.Core.Essentials.Client.Tests;

public class CriteriaBuilderTests : MudTestContext
{
    private readonly SchemaApi _api = new();
    private readonly List<CriteriaExpressionView?> _changes = new();
    private IRenderedComponent<Bunit.Rendering.ContainerFragment> _providers = null!;

    public CriteriaBuilderTests() => Services.AddSingleton<ICriteriaApi>(_api);

    private IRenderedComponent<CriteriaBuilder> RenderBuilder(CriteriaExpressionView? value)
    {
        _providers = RenderProviders();
        var cut = Render<CriteriaBuilder>(p => p
            .Add(x => x.SchemaName, "offers")
            .Add(x => x.Value, value)
            .Add(x => x.ValueChanged, _changes.Add));
        // Waiting until the schema has been asked for exactly once keeps the later menu lookups
        // from running before it has loaded.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "offers" }, _api.Asked));
        return cut;
    }

    /// <summary>
    /// Opens the operator menu of the group at the given index. For each name it then waits until a
    /// menu item with that text is shown and clicks the last such item.
    /// </summary>
    private static void Pick(IRenderedComponent<CriteriaBuilder> cut, int group, params string[] path)
    {
        cut.FindAll(".criteria-group__operator")[group].QuerySelector("button.mud-icon-button")!.Click();
        foreach (var name in path)
        {
            cut.WaitForState(() => cut.FindAll(".multimenu__item").Any(i => i.TextContent.Trim() == name));
            cut.FindAll(".multimenu__item").Last(i => i.TextContent.Trim() == name).Closest(".mud-list-item")!.Click();
        }
    }

    [Fact]
    public async Task Builds_an_expression_from_the_schema()
    {
        var cut = RenderBuilder(null);
        // With no value, the first button creates the root expression and reports it once through
        // ValueChanged.
        await cut.Find("button").ClickAsync(new());
        var root = Assert.IsType<CriteriaExpressionView>(_changes.Single());

        Pick(cut, 0);
        // An attribute without a group is listed under Uncategorised.
        Assert.Equal(new[] { "Add Group Condition", "Person", "Uncategorised" }, cut.FindAll(".multimenu__item").Select(i => i.TextContent.Trim()));
        Pick(cut, 0, "Person", "Age");
        Pick(cut, 0, "Person", "Country");
        Pick(cut, 0, "Uncategorised", "Coupon");
        Pick(cut, 0, "Add Group Condition");
        // Each pick appends an operand with a default operator and value: greaterThan with 0 for
        // Age, equals with NZ for Country, equals with no value for Coupon, and an and group with
        // no operands.
        Assert.Equal(new[] { "greaterThan Age 0", "equals Country NZ", "equals Coupon ", "and  " },
            root.Operands!.Select(o => $"{o.Operator} {o.AttributeName} {o.Value}"));
        Assert.IsType<int>(root.Operands[0].Value);
        Assert.Empty(root.Operands![3].Operands!);

        await cut.FindAll("button.criteria-group__switch")[0].ClickAsync(new());
        Assert.Equal("or", root.Operator);

        // The first Operator select belongs to the first operand, Age.
        var operators = cut.FindComponents<MudSelect<string>>().First(s => s.Instance.Label == "Operator");
        await operators.InvokeAsync(() => operators.Instance.ValueChanged.InvokeAsync("equals"));
        var age = cut.FindComponents<MudTextField<int>>().Single();
        await age.Find("input").ChangeAsync("30");
        var currency = cut.FindComponents<CriteriaInput>().Single(i => i.Instance.Label == "Currency");
        await currency.Find("input").ChangeAsync("EUR");

        Assert.Equal(("equals", 30), (root.Operands[0].Operator, root.Operands[0].Value));
        Assert.Equal(new object[] { "EUR" }, root.Operands[2].ParameterValues!);
        Assert.All(_changes, change => Assert.Same(root, change));
        // At least nine changes: the root, four picks, the switch, the operator, the age and the
        // currency.
        Assert.True(_changes.Count >= 9);
    }

    [Fact]
    public void Deleting_removes_operands_branches_and_empty_groups_and_the_whole_value_after_confirming()
    {
        // The root holds an Age leaf, an or group with Coupon and an and group with Country.
        var root = new CriteriaExpressionView
        {
            Operands =
            {
                new() { Operator = "equals", AttributeName = "Age", Value = 3L },
                new() { Operator = "or", Operands = { new() { Operator = "equals", AttributeName = "Coupon", Value = "x" } } },
                new() { Operator = "and", Operands = { new() { Operator = "equals", AttributeName = "Country", Value = "NZ" } } }
            }
        };
        var cut = RenderBuilder(root);

        // The second group-actions button removes the or group at once, leaving equals and and.
        cut.FindAll("button.criteria-group__actions")[1].Click();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "equals", "and" }, root.Operands.Select(o => o.Operator)));
        // Group index 1 is now the and group; deleting its branch leaves only Age.
        Pick(cut, 1, "Delete Branch");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Age" }, root.Operands.Select(o => o.AttributeName)));

        // The last icon button asks to delete the whole value. Cancel keeps the same root, while
        // Delete reports null.
        cut.FindComponents<MudIconButton>().Last().Find("button").Click();
        _providers.WaitForAssertion(() => Assert.Single(_providers.FindAll("button"), b => b.TextContent == "Cancel"));
        _providers.FindAll("button").Single(b => b.TextContent == "Cancel").Click();
        Assert.Same(root, cut.Instance.Value);
        cut.FindComponents<MudIconButton>().Last().Find("button").Click();
        _providers.WaitForAssertion(() => Assert.Single(_providers.FindAll("button"), b => b.TextContent == "Delete"));
        _providers.FindAll("button").Single(b => b.TextContent == "Delete").Click();

        cut.WaitForAssertion(() => Assert.Null(_changes.Last()));
        // Three changes: the two deletions and the null, with none for Cancel.
        Assert.Equal(3, _changes.Count);
    }

    [Fact]
    public async Task A_parameter_set_past_the_end_of_an_empty_list_is_padded()
    {
        var leaf = new CriteriaExpressionView { Operator = "equals", AttributeName = "Coupon", Value = "", Operands = null, ParameterValues = new() };
        // Adds a Coupon attribute with three text parameters, A, B and C, to the fake schema.
        _api.Extra = new() { Name = "Coupon", InputType = "text", Operations = { "equals" }, Parameters = new() { new() { Name = "A", InputType = "text" }, new() { Name = "B", InputType = "text" }, new() { Name = "C", InputType = "text" } } };
        var cut = RenderBuilder(new CriteriaExpressionView { Operands = { leaf } });

        await cut.FindComponents<CriteriaInput>().Single(i => i.Instance.Label == "C").Find("input").ChangeAsync("EUR");

        // Setting parameter C, at index 2, on an empty list pads indexes 0 and 1 with null.
        Assert.Equal(new object?[] { null, null, "EUR" }, leaf.ParameterValues);
    }
}
