// Stands in for the maker's ZenlaNia.Core.UserAuthenticationModule.Shared package, which no registry serves.
using ZenlaNia.Core.Shared;
using ZenlaNia.Core.UserAuthenticationModule.Shared.Models;

namespace ZenlaNia.Core.UserAuthenticationModule.Shared.Models
{
    public class AuthenticationResult
    {
        public bool Succeeded { get; set; }
        public string? UserName { get; set; }
    }
}

namespace ZenlaNia.Core.UserAuthenticationModule.Shared
{
    public interface IAuthenticationApi
    {
        Task<AuthenticationResult> Auth();
    }

    /// <summary>
    /// Asks the backend who the bearer token belongs to.
    /// </summary>
    public class AuthenticationApiClient : IAuthenticationApi
    {
        private readonly IHttpClientCaller _httpClientCaller;

        public AuthenticationApiClient(IHttpClientCaller httpClientCaller)
        {
            _httpClientCaller = httpClientCaller;
        }

        public Task<AuthenticationResult> Auth() =>
            _httpClientCaller.SendAsync<AuthenticationResult>(HttpMethod.Get, "api/auth");
    }
}
