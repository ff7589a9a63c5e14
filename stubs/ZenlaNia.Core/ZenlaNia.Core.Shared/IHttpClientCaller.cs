// Stands in for the maker's ZenlaNia.Core.Shared package, which no registry serves.
namespace ZenlaNia.Core.Shared;

/// <summary>
/// Sends JSON API requests; the API clients go through it.
/// </summary>
public interface IHttpClientCaller
{
    Task<TResult> SendAsync<TRequest, TResult>(HttpMethod httpMethod, string requestUri, TRequest request) where TRequest : notnull;

    Task<TResult> SendAsync<TResult>(HttpMethod httpMethod, string requestUri);

    Task SendWithoutResponseAsync<TRequest>(HttpMethod httpMethod, string requestUri, TRequest request) where TRequest : notnull;

    Task SendWithoutResponseAsync(HttpMethod httpMethod, string requestUri);
}
