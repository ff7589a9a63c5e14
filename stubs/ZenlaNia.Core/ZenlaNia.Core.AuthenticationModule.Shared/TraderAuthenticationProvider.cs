// Stands in for the maker's sign-in service (ZenlaNia.Core.AuthenticationModule.Shared), which is not rebuilt here:
// a plain provider that signs the user in for Blazor when the backend accepted the login.
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using ZenlaNia.Core.UserAuthenticationModule.Shared.Models;

namespace ZenlaNia.Core.AuthenticationModule.Shared;

public interface ITraderAuthenticationProvider
{
    Task PerformLogin(Task<AuthenticationResult> login);
}

public class TraderAuthenticationProvider : AuthenticationStateProvider, ITraderAuthenticationProvider
{
    private ClaimsPrincipal _user = new(new ClaimsIdentity());

    public override Task<AuthenticationState> GetAuthenticationStateAsync() =>
        Task.FromResult(new AuthenticationState(_user));

    public async Task PerformLogin(Task<AuthenticationResult> login)
    {
        var result = await login;

        if (result is { Succeeded: true })
        {
            _user = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, result.UserName ?? "") }, "Bearer"));
            NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
        }
    }
}
