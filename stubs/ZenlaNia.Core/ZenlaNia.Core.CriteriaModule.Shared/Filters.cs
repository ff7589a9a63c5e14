// Stands in for the maker's ZenlaNia.Core.CriteriaModule.Shared package, which no registry serves.
using ZenlaNia.Core.CriteriaModule.Shared.Enums;

namespace ZenlaNia.Core.CriteriaModule.Shared
{
    /// <summary>
    /// One node of a filter sent with a table request; ItemType says which kind of request it is.
    /// </summary>
    public class FilterCriteriaRequest
    {
        public CriteriaItemType ItemType { get; set; }
        public List<FilterCriteriaRequest> ChildNodes { get; set; } = new();
    }

    /// <summary>
    /// A filter node that compares with Value under the condition named Name.
    /// </summary>
    public class CriteriaFilterCriteriaRequestWithValue<T> : FilterCriteriaRequest
    {
        public T? Value { get; set; }
        public string Name { get; set; } = "";
        public CriteriaConditionDataType DataType { get; set; }
        public CriteriaComparator CriteriaComparisonType { get; set; }
    }

    public class CriteriaFilterCriteriaRequestString : CriteriaFilterCriteriaRequestWithValue<ExpressionFactory.CriteriaNodeString>
    {
        public CriteriaFilterCriteriaRequestString() => ItemType = CriteriaItemType.CriteriaQueryTypeString;
    }

    public class CriteriaFilterCriteriaRequestDate : CriteriaFilterCriteriaRequestWithValue<ExpressionFactory.CriteriaNodeDate>
    {
        public CriteriaFilterCriteriaRequestDate() => ItemType = CriteriaItemType.CriteriaQueryTypeDate;
    }

    public class CriteriaFilterCriteriaRequestDateTime : CriteriaFilterCriteriaRequestWithValue<ExpressionFactory.CriteriaNodeDateTime>
    {
        public CriteriaFilterCriteriaRequestDateTime() => ItemType = CriteriaItemType.CriteriaQueryTypeDateTime;
    }

    public class CriteriaFilterCriteriaRequestNumeric : CriteriaFilterCriteriaRequestWithValue<ExpressionFactory.CriteriaNodeNumber>
    {
        public CriteriaFilterCriteriaRequestNumeric() => ItemType = CriteriaItemType.CriteriaQueryTypeNumeric;
    }

    public class CriteriaFilterCriteriaRequestBool : CriteriaFilterCriteriaRequestWithValue<ExpressionFactory.CriteriaNodeBoolean>
    {
        public CriteriaFilterCriteriaRequestBool() => ItemType = CriteriaItemType.CriteriaQueryTypeBool;
    }

    /// <summary>
    /// A condition a filter offers for one data type, known by its name.
    /// </summary>
    public class CriteriaConditionItem
    {
        public string Name { get; set; } = "";
    }

    public class CriteriaConditionItemString : CriteriaConditionItem
    {
    }

    public class CriteriaConditionItemDate : CriteriaConditionItem
    {
    }

    public class CriteriaConditionItemDateTime : CriteriaConditionItem
    {
    }

    public class CriteriaConditionItemNumeric : CriteriaConditionItem
    {
    }

    public class CriteriaConditionItemBoolean : CriteriaConditionItem
    {
    }

    /// <summary>
    /// Makes a T from its name: a condition item gets that name.
    /// </summary>
    public static class Distillery<T>
    {
        public static T Brew(string name)
        {
            var item = Activator.CreateInstance<T>();
            if (item is CriteriaConditionItem condition)
                condition.Name = name;
            return item;
        }
    }
}

namespace ZenlaNia.Core.CriteriaModule.Shared.Enums
{
    public enum CriteriaLogicalOperator
    {
        And,
        Or
    }

    public enum CriteriaConditionDataType
    {
        String,
        Date,
        DateTime,
        Numeric,
        Boolean
    }

    public enum CriteriaComparator
    {
        Empty,
        Equals,
        GreaterThan,
        GreaterThanOrEqual,
        Between,
        LessThan,
        LessThanOrEqual,
        Contains,
        NotEmpty,
        StartsWith,
        EndsWith,
        NotEquals,
        NotGreaterThan,
        NotGreaterThanOrEqual,
        NotBetween,
        NotLessThan,
        NotLessThanOrEqual,
        NotContains,
        NotStartsWith,
        NotEndsWith
    }
}
