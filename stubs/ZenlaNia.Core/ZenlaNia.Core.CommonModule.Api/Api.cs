// Stands in for the maker's ZenlaNia.Core.CommonModule.Api package, which no registry serves.
namespace ZenlaNia.Core.CommonModule.Api.Serialization
{
    /// <summary>
    /// An object whose Kind names its concrete type in JSON.
    /// </summary>
    public interface IKindAware
    {
        string Kind { get; }
    }
}

namespace ZenlaNia.Core.CommonModule.Api.Requests
{
    public class PagedListRequest
    {
    }
}

namespace ZenlaNia.Core.CommonModule.Api.Responses
{
    public class PagedListResponse<T>
    {
        public List<T> Content { get; set; } = new();
    }
}
