using ZenlaNia.Core.CriteriaModule.Shared;

namespace ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder;

/// <summary>
/// The editable form of a criteria expression. A group has an "and"/"or" Operator and Operands; a
/// leaf tests AttributeName with its Operator, Value and ParameterValues. A new view is an empty
/// "and" group.
/// </summary>
public class CriteriaExpressionView : ICriteriaExpression
{
    public string? Operator { get; set; } = "and";
    public List<CriteriaExpressionView>? Operands { get; set; } = new();
    public string? AttributeName { get; set; }
    public string? DisplayName { get; set; }
    public string? GroupKey { get; set; }
    public object? Value { get; set; }
    public List<object>? ParameterValues { get; set; }
}
