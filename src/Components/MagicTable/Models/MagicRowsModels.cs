using System.Reflection;
using MudBlazor;
using ZenlaNia.Core.CriteriaModule.Shared;
using ZenlaNia.Core.CriteriaModule.Shared.Enums;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicTable.Models;

/// <summary>
/// One column's filter: the column Identifier, how it joins the others and its criteria.
/// </summary>
public record CriteriaRowRequest(string Identifier, CriteriaLogicalOperator LogicalOperator, FilterCriteriaRequest? FilterCriteria);

/// <summary>
/// The selected rows and the field picked for a bulk edit.
/// </summary>
public record BulkEditMagicRowsPayload<T>(List<object> Items, string Field);

public class MagicRowAction<T>
{
}

/// <summary>
/// A column of MagicRows: one public property of the row type. CriteriaComparatorType is the sort
/// field that the header hands to the table.
/// </summary>
public class MagicRowField
{
    public string Identifier { get; set; } = "";
    public PropertyInfo Field { get; set; } = null!;
    public bool CanSort { get; set; }
    public string CriteriaComparatorType { get; set; } = "";
    public Dictionary<string, object> CustomHeaderAttributes { get; set; } = new();
}

/// <summary>
/// The column the rows are sorted on: PropertyName as the table knows it, Comparator as the header
/// compares it.
/// </summary>
public class MagicTableSortConfig
{
    public string? PropertyName { get; set; }
    public string? Comparator { get; set; }
    public SortDirection SortDirection { get; set; }
}

/// <summary>
/// Maps property names to the names a host shows in their place.
/// </summary>
public class MagicRowsReconstructor
{
    public List<ReplacableProperty> ReplacableProperties { get; set; } = new();
}

public class ReplacableProperty
{
    public string? RealName { get; set; }
    public string? Replacement { get; set; }
}
