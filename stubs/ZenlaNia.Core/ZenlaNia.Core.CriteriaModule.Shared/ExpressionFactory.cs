// Stands in for the maker's ZenlaNia.Core.CriteriaModule.Shared package, which no registry serves.
namespace ZenlaNia.Core.CriteriaModule.Shared;

/// <summary>
/// The node tree of a criteria query: terms join child nodes with And/Or, criteria compare a value.
/// </summary>
public static class ExpressionFactory
{
    public class CriteriaNode
    {
        public CriteriaItemType CriteriaType { get; set; }
        public CriteriaDataType CriteriaDataType { get; set; }
        public CriteriaComparisonType CriteriaComparisonType { get; set; }
        public CriteriaItemOperatorType OperatorType { get; set; }
        public List<CriteriaNode> ChildNodes { get; set; } = new();
    }

    public class CriteriaNode<T> : CriteriaNode
    {
        public T? Value { get; set; }
    }

    /// <summary>
    /// A criteria node that compares against a fixed value; Name is the condition chosen for it.
    /// </summary>
    public class CriteriaNodeConstant<T> : CriteriaNode<T>
    {
        public object? Name { get; set; }
    }

    public class CriteriaNodeString : CriteriaNode<string>
    {
        public CriteriaNodeString() => CriteriaDataType = CriteriaDataType.String;
    }

    public class CriteriaNodeDate : CriteriaNode<DateTime?>
    {
        public CriteriaNodeDate() => CriteriaDataType = CriteriaDataType.Date;
    }

    public class CriteriaNodeDateTime : CriteriaNode<DateTime?>
    {
        public CriteriaNodeDateTime() => CriteriaDataType = CriteriaDataType.DateTime;
    }

    public class CriteriaNodeNumber : CriteriaNode<decimal?>
    {
        public CriteriaNodeNumber() => CriteriaDataType = CriteriaDataType.Number;
    }

    public class CriteriaNodeBoolean : CriteriaNode<bool?>
    {
        public CriteriaNodeBoolean() => CriteriaDataType = CriteriaDataType.Boolean;
    }

    /// <summary>
    /// A node whose values were picked from a list rather than compared.
    /// </summary>
    public class CriteriaNodePicked : CriteriaNode<List<string>>
    {
    }
}
