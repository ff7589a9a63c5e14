/*
 * Holds the shared model and the two API implementations that the form tests register. Offer has
 * one property for each MudBlazor field handler, with defaults the tests read back, such as Name
 * Spring, Quantity 3 and ExperienceGroupIds holding g1. SchemaApi returns a fixed criteria schema
 * and records each schema name it is asked for. ExperienceGroupsApi returns the groups g1 Gold and
 * g2 Silver for every request.
 */
using System.ComponentModel.DataAnnotations;
using Olympic.Modules.CriteriaBuilder;
using Olympic.Modules.CriteriaBuilder.Schema;
using ZenlaNia.Core.CommonModule.Api.Requests;
using ZenlaNia.Core.CommonModule.Api.Responses;
using ZenlaNia.Core.CriteriaModule.Shared;
using ZenlaNia.Core.ExperienceGroupsModule.Data;
using ZenlaNia.Core.ExperienceGroupsModule.Shared;
using ZenlaNia.Core.SchedulablePattern;
using ZenlaNia.Core.Shared.Criteria;

namespace ZenlaNia.Core.Essentials.Client.Tests;

/// <summary>
/// One property for each MudBlazor field handler.
/// </summary>
public class Offer : ISchedulable
{
    /// <summary>
    /// Required makes an empty Name fail validation, which is how a save is blocked in
    /// MagicFormTests.
    /// </summary>
    [Required]
    public string Name { get; set; } = "Spring";
    public string Notes { get; set; } = "";
    public int Quantity { get; set; } = 3;
    public decimal Price { get; set; } = 9.5m;
    public DateTime Starts { get; set; } = new(2024, 5, 3, 14, 30, 0);
    public DayOfWeek Day { get; set; } = DayOfWeek.Friday;
    public bool Active { get; set; }
    public TimeSpan Duration { get; set; } = TimeSpan.FromHours(2);
    [UIHint("SelectContentFormat"), AllowedValues("Low", "High")]
    public string Tier { get; set; } = "Low";
    [UIHint("MarkdownContentFormat")]
    public string Summary { get; set; } = "*new*";
    [UIHint("HtmlContentFormat")]
    public string Body { get; set; } = "<b>hi</b>";
    /// <summary>
    /// Audience starts null, and the criteria editor fills it with an expression.
    /// </summary>
    [CriteriaSchemaContext("offers")]
    public ICriteriaExpression? Audience { get; set; }
    public IList<string> ExperienceGroupIds { get; set; } = new List<string> { "g1" };
}

internal class SchemaApi : ICriteriaApi
{
    /// <summary>
    /// Each GetSchema call appends its schema name, in call order.
    /// </summary>
    public List<string> Asked { get; } = new();

    /// <summary>
    /// Replaces the schema's attribute of the same name.
    /// </summary>
    public AttributeSchema? Extra { get; set; }

    public Task<CriteriaSchema> GetSchema(string schemaName)
    {
        Asked.Add(schemaName);
        var schema = new CriteriaSchema
        {
            AvailableAttributes =
            {
                new AttributeSchema { Name = "Age", GroupingKey = "Person", InputType = "numeric", Operations = { "greaterThan", "equals" } },
                new AttributeSchema { Name = "Country", GroupingKey = "Person", InputType = "dropdown", Operations = { "equals" }, Values = new() { "NZ", "AU" } },
                new AttributeSchema { Name = "Coupon", InputType = "text", Operations = { "equals" }, Parameters = new() { new ParameterSchema { Name = "Currency", InputType = "text" } } }
            }
        };
        // When set, Extra replaces the attribute of the same name at its position. FindIndex gives
        // -1 for an unknown name, so Extra's name must be one of Age, Country or Coupon.
        if (Extra is not null)
            schema.AvailableAttributes[schema.AvailableAttributes.FindIndex(a => a.Name == Extra.Name)] = Extra;
        return Task.FromResult(schema);
    }
}

internal class ExperienceGroupsApi : IExperienceGroupsManagementApi
{
    /// <summary>
    /// Ignores the paging request and returns both groups in one page.
    /// </summary>
    public Task<PagedListResponse<ExperienceGroup>> List(PagedListRequest request) =>
        Task.FromResult(new PagedListResponse<ExperienceGroup> { Content = { new() { Id = "g1", Name = "Gold" }, new() { Id = "g2", Name = "Silver" } } });
}
