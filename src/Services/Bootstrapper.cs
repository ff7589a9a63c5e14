/*
 * Restores a login at startup from a stored token. Bootstrap reads the token from the shared auth
 * state and checks it with the JWT handler. It then gives the provider a task that stores the
 * token again and calls the authentication API. Any exception along that path clears the stored
 * token, so the next start does not retry it.
 */
using Microsoft.IdentityModel.Tokens;
using MudBlazor;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using ZenlaNia.Core.AuthenticationModule.Shared;
using ZenlaNia.Core.Essentials.Shared.Services;
using ZenlaNia.Core.Shared;
using ZenlaNia.Core.Shared.Client.StateManagement;
using ZenlaNia.Core.UserAuthenticationModule.Shared;
using ZenlaNia.Core.UserAuthenticationModule.Shared.Models;

namespace ZenlaNia.Core.Essentials.Client.Services;

public class Bootstrapper : IBootstrapper
{
    #region Fields

    private readonly ITraderAuthenticationProvider _traderAuthenticationProvider;
    private readonly IAuthState _authState;
    private readonly IAuthenticationApi _authenticationApi;
    private readonly JwtSecurityTokenHandler _tokenHandler = new();

    #endregion

    #region Constructors

    public Bootstrapper(
        ITraderAuthenticationProvider traderAuthenticationProvider,
        IAuthState authState,
        IAuthenticationApi authenticationApi)
    {
        _traderAuthenticationProvider = traderAuthenticationProvider;
        _authState = authState;
        _authenticationApi = authenticationApi;
    }

    #endregion
    
    #region Methods

    public async Task Bootstrap()
    {
        var token = _authState.Token.GetItem();

        if (string.IsNullOrEmpty(token) == false)
        {
            try
            {
                // Issuer, audience and signing-key checks are off, and the signature validator
                // only parses the token. Lifetime validation keeps its default, so a malformed or
                // expired token throws here and falls to the catch.
                _tokenHandler.ValidateToken(token,
                    new TokenValidationParameters
                    {
                        //These settings marry with what the AUTH Service uses.
                        ValidateIssuer = false,
                        ValidateIssuerSigningKey = false,
                        ValidateAudience = false,
                        SignatureValidator = (s, parameters) => new JwtSecurityToken(s)
                    }, out _);

                // PerformLogin(token) runs as this argument is built, so the token is stored and
                // Auth is started before the provider awaits the task.
                await _traderAuthenticationProvider.PerformLogin(
                     PerformLogin(token));
            }
            catch (Exception)
            {
                // In some error conditions, we get here and the token is no longer valid in some way so lets make sure
                // we remove it.
                _authState.Token.SetItem(null);
            }
        }
    }

    private async Task<AuthenticationResult> PerformLogin(string token)
    {
        // Storing the token comes first, which matters wherever the Auth request takes its
        // credentials from the shared auth state.
        _authState.Token.SetItem(token);

        return await _authenticationApi.Auth();
    }

    #endregion
}
