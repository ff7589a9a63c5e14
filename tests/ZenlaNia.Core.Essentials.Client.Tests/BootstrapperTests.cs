/*
 * Checks the start-up step that restores sign-in. A saved token that is a JWT still in date is
 * sent as a bearer header to api/auth, and the user name in the reply becomes the authentication
 * state. An expired or unparseable token is cleared and no request is made. Each test uses a fresh
 * token state and a recording handler that answers every request with a successful result for
 * "ada".
 */
using System.IdentityModel.Tokens.Jwt;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZenlaNia.Core.AuthenticationModule.Shared;
using ZenlaNia.Core.Essentials.Shared.Services;
using ZenlaNia.Core.UserAuthenticationModule.Shared.Models;

namespace ZenlaNia.Core.Essentials.Client.Tests;

/// <summary>
/// Tests in the "http" collection run one after another, not in parallel.
/// </summary>
[Collection("http")]
public class BootstrapperTests
{
    private readonly TokenState _authState = new();
    private readonly RecordingHandler _handler = new(_ => RecordingHandler.Json(new AuthenticationResult { Succeeded = true, UserName = "ada" }));

    /// <summary>
    /// Builds an unsigned JWT that is valid from two hours before expires until expires. An expiry
    /// one hour ago therefore gives a window from three hours ago to one hour ago, which has
    /// already closed.
    /// </summary>
    private static string Token(DateTime expires) =>
        new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(notBefore: expires.AddHours(-2), expires: expires));

    [Fact]
    public async Task Bootstrap_restores_a_saved_unexpired_token()
    {
        var token = Token(DateTime.UtcNow.AddHours(1));
        _authState.Token.SetItem(token);
        var services = TestHost.Services(_handler, _authState);

        await services.GetRequiredService<IBootstrapper>().Bootstrap();

        var (request, _) = Assert.Single(_handler.Requests);
        Assert.Equal("/api/auth", request.RequestUri!.AbsolutePath);
        Assert.Equal($"bearer {token}", request.Headers.Authorization!.ToString());
        var state = await services.GetRequiredService<TraderAuthenticationProvider>().GetAuthenticationStateAsync();
        Assert.Equal("ada", state.User.Identity!.Name);
        Assert.Equal(token, _authState.Token.GetItem());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task Bootstrap_clears_an_expired_or_unreadable_token_without_a_call(bool expired)
    {
        // false stands for a string that cannot be read as a JWT at all.
        _authState.Token.SetItem(expired ? Token(DateTime.UtcNow.AddHours(-1)) : "not-a-token");

        await TestHost.Services(_handler, _authState).GetRequiredService<IBootstrapper>().Bootstrap();

        Assert.Null(_authState.Token.GetItem());
        Assert.Empty(_handler.Requests);
    }

    [Fact]
    public async Task Bootstrap_without_a_token_makes_no_call()
    {
        await TestHost.Services(_handler, _authState).GetRequiredService<IBootstrapper>().Bootstrap();

        Assert.Empty(_handler.Requests);
    }
}
