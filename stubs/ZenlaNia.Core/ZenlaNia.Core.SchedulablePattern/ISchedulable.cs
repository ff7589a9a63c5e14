// Stands in for the maker's ZenlaNia.Core.SchedulablePattern package, which no registry serves.
namespace ZenlaNia.Core.SchedulablePattern;

/// <summary>
/// Marks a model that is scheduled for experience groups.
/// </summary>
public interface ISchedulable
{
}
