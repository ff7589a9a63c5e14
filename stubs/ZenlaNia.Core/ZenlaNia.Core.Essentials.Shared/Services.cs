// Stands in for the maker's ZenlaNia.Core.Essentials.Shared package, which no registry serves.
namespace ZenlaNia.Core.Essentials.Shared.Services;

/// <summary>
/// Runs the client's start-up work before the app renders.
/// </summary>
public interface IBootstrapper
{
    Task Bootstrap();
}

public interface ICultureProvider
{
    string FormatCurrency(decimal amount);

    string FormatDate(DateTimeOffset date, string format);

    string FormatOffSetDateToLocal(DateTimeOffset date, string format = "F");

    string FormatRelativeDateTime(DateTime date);
}
