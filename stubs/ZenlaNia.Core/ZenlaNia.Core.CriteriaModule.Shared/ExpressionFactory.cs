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
}
