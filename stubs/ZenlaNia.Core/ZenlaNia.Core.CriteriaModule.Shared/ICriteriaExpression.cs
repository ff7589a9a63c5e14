// Stands in for the maker's ZenlaNia.Core.CriteriaModule.Shared package, which no registry serves.
namespace ZenlaNia.Core.CriteriaModule.Shared;

/// <summary>
/// A criteria expression held by a model; the client reads it as its own view type.
/// </summary>
public interface ICriteriaExpression
{
}
