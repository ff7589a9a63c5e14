/*
 * Covers the criteria views outside the builder: a group that draws an ExpressionFactory criteria
 * term, the single-value CriteriaInput, and the field handler that hands a form's criteria
 * property to a CriteriaBuilder. The handler test registers a fake schema API because the builder
 * it renders asks for its schema.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;
using ZenlaNia.Core.CriteriaModule.Shared;
using ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.MudBlazorFields;
using ZenlaNia.Core.FieldProviderPattern;
using ZenlaNia.Core.Shared.Criteria;

namespace ZenlaNia.Core.Essentials.Client.Tests;

public class CriteriaNodeViewTests : MudTestContext
{
    /// <summary>
    /// A string leaf with the value gold and the given comparison.
    /// </summary>
    private static ExpressionFactory.CriteriaNode Text(CriteriaComparisonType comparison) => new ExpressionFactory.CriteriaNode<string>
    {
        CriteriaType = CriteriaItemType.Criteria,
        CriteriaDataType = CriteriaDataType.String,
        CriteriaComparisonType = comparison,
        Value = "gold"
    };

    [Fact]
    public void Draws_a_term_with_a_toggling_operator_and_the_tree_as_json()
    {
        var term = new ExpressionFactory.CriteriaNode<object>
        {
            CriteriaType = CriteriaItemType.CriteriaTerm,
            ChildNodes = { Text(CriteriaComparisonType.Contains), Text(CriteriaComparisonType.Empty) }
        };
        // Debug makes the group also show the tree as JSON in its last text field.
        var cut = Render<CriteriaGroup>(p => p.Add(x => x.CriteriaNode, term).Add(x => x.Debug, true));

        // Each child puts its comparison name in two text fields, in child order.
        Assert.Equal(new[] { "Contains", "Contains", "Empty", "Empty" }, cut.FindComponents<MudTextField<string>>().Take(4).Select(f => f.Instance.Value));
        cut.Find("button.cb-operator-btn").Click();
        Assert.Equal(CriteriaItemOperatorType.Or, term.OperatorType);
        Assert.Equal("Or", cut.Find("button.cb-operator-btn").TextContent.Trim());
        var json = cut.FindComponents<MudTextField<string>>().Last().Instance.Value;
        // The JSON keeps property names as declared and writes enums as numbers.
        Assert.Contains("\"OperatorType\":1", json);
        Assert.Contains("\"CriteriaType\":1", json);
    }

    [Fact]
    public void CriteriaInput_shows_a_text_field_without_an_input_type_and_converts_for_numeric()
    {
        object? value = "5";
        var plain = Render<CriteriaInput>();
        var numeric = Render<CriteriaInput>(p => p
            .Add(x => x.InputType, "numeric")
            .Add(x => x.GetValue, () => value!)
            .Add(x => x.SetValue, v => { value = v; return Task.CompletedTask; }));

        Assert.Equal("Enter value", plain.FindComponent<MudTextField<string>>().Instance.Label);
        // The numeric input reads the string 5 as int 5, and a typed 7 is passed on as int 7,
        // which Assert.Equal on an object needs.
        Assert.Equal(5, numeric.FindComponent<MudTextField<int>>().Instance.Value);
        numeric.Find("input").Change("7");
        Assert.Equal(7, value);
    }

    /// <summary>
    /// Has a criteria property but no CriteriaSchemaContext attribute, so no schema can be chosen
    /// for it.
    /// </summary>
    public class Unmarked
    {
        public ICriteriaExpression? Audience { get; set; }
    }

    [Fact]
    public void The_criteria_field_handler_needs_a_schema_context()
    {
        Services.AddSingleton<ICriteriaApi>(new SchemaApi());
        var handler = new CriteriaExpressionFieldHandler();
        Field Audience<T>() => new FieldProvider<T>().GetFields().Single(f => f.Key == "Audience");
        // Wraps the learned field for the handler, keeping it as Source.
        FieldBase Base(Field field) => new Field<object> { Key = field.Key, DisplayName = field.Key, Source = field };

        Assert.True(handler.CanRender(Audience<Offer>()));
        // Offer's Audience resolves to the schema "offers".
        var builder = Render(handler.GetRenderFragment(Base(Audience<Offer>()), new Offer(), () => null!, _ => { })).FindComponent<CriteriaBuilder>();
        Assert.Equal("offers", builder.Instance.SchemaName);

        var error = Assert.Throws<Exception>(() => handler.GetRenderFragment(Base(Audience<Unmarked>()), new Unmarked(), () => null!, _ => { }));
        Assert.Equal("Can't render an editor for criteria: Audience.  Missing CriteriaSchemaContext attribute.", error.Message);
    }
}
