// Stands in for the maker's ZenlaNia.Core.CriteriaModule.Shared package, which no registry serves.
namespace ZenlaNia.Core.CriteriaModule.Shared;

public enum CriteriaItemType
{
    Criteria,
    CriteriaTerm,
    CriteriaQueryTypeString,
    CriteriaQueryTypeDate,
    CriteriaQueryTypeDateTime,
    CriteriaQueryTypeNumeric,
    CriteriaQueryTypeBool,
    CriteriaQueryTypePicked
}

public enum CriteriaDataType
{
    Empty,
    Boolean,
    Character,
    Date,
    DateTime,
    Number,
    String,
    Time
}

public enum CriteriaComparisonType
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

public enum CriteriaItemOperatorType
{
    And,
    Or
}
