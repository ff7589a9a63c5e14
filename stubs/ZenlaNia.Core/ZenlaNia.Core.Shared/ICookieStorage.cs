// Stands in for the maker's ZenlaNia.Core.Shared package, which no registry serves.
namespace ZenlaNia.Core.Shared.Serialization;

public interface ICookieStorage
{
    void SetItem(string key, object value, TimeSpan? expiryPeriod = null);

    void RemoveItem(string key);

    T GetItem<T>(string key);
}
