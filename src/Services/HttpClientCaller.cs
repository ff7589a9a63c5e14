/*
 * Sends JSON requests through a shared HttpClient and reads JSON results with the injected
 * serializer options. The constructor adds a fixed trading-entity header. It keeps the bearer
 * Authorization header in step with the auth token by handling the token's Changed event and by
 * applying the token once at start. Every send wraps the network call in
 * GlobalAsyncHandler.AsyncStart and AsyncEnd. The result-returning sends map 204 to default and
 * throw on other failures, while the sends without a response accept only 200 and 204.
 */
using System.Net.Http.Json;
using System.Text.Json;
using ZenlaNia.Core.Shared;
using ZenlaNia.Core.Shared.ApiClient;
using ZenlaNia.Core.Shared.Client.StateManagement;
using System.Net.Http.Headers;
using System.Collections.Concurrent;
using Microsoft.AspNetCore.WebUtilities;

namespace ZenlaNia.Core.Essentials.Client.Services;

public class HttpClientCaller : IHttpClientCaller
{
    #region Fields

    private readonly HttpClient _httpClient;
    private readonly JsonSerializerOptions _jsonSerializerOptions;
    private readonly IAuthState _authState;

    #endregion

    #region Constructors

    public HttpClientCaller(
        HttpClient httpClient,
        JsonSerializerOptions jsonSerializerOptions,
        IAuthState authState)
    {
        _httpClient = httpClient;
        _jsonSerializerOptions = jsonSerializerOptions;
        _authState = authState;

        httpClient.DefaultRequestHeaders.Add("x-tradingEntity-id", "Example-1234");

        _authState.Token.Changed += OnAuthTokenChanged;

        // The handler runs once here because the event reports only later changes; without this
        // call a token already stored would not be sent.
        OnAuthTokenChanged();
    }

    #endregion

    #region Properties

    protected HttpClient HttpClient => _httpClient;

    #endregion

    #region Methods

    /// <summary>
    /// A null, empty or whitespace token clears the header instead of sending "bearer" with an
    /// empty value.
    /// </summary>
    private void OnAuthTokenChanged()
    {
        if (string.IsNullOrWhiteSpace(_authState.Token.GetItem()))
        {
            _httpClient.DefaultRequestHeaders.Authorization = null;
            return;
        }

        _httpClient.DefaultRequestHeaders.Authorization =
            new AuthenticationHeaderValue("bearer", _authState.Token.GetItem());
    }

    public async Task<TResult> SendAsync<TRequest, TResult>(
        HttpMethod httpMethod,
        string requestUri,
        TRequest request) where TRequest : notnull
    {
        // The body is written as JSON with the options registered at startup, so camelCase names
        // and the registered converters apply.
        var requestMessage = new HttpRequestMessage(httpMethod, requestUri)
        {
            Content = JsonContent.Create(request, options: _jsonSerializerOptions)
        };

        // The HTTP call is wrapped in try/finally, so AsyncEnd is called even when SendAsync throws.
        GlobalAsyncHandler.AsyncStart();

        HttpResponseMessage responseMessage;
        try
        {
            responseMessage = await _httpClient.SendAsync(requestMessage);
        }
        finally
        {
            GlobalAsyncHandler.AsyncEnd();
        }

        // A 204 response returns default(TResult) without reading the body. Another status that is
        // not a success throws instead of parsing an error body as TResult.
        if (responseMessage.StatusCode == System.Net.HttpStatusCode.NoContent)
            return default;

        responseMessage.EnsureSuccessStatusCode();

        // A body of null yields default, and a body that does not fit TResult throws
        // JsonException.
        return await responseMessage.Content.ReadFromJsonAsync<TResult>(options: _jsonSerializerOptions);
    }

    /// <summary>
    /// Follows the same flow as the overload with a request body, but the message has no content.
    /// </summary>
    public async Task<TResult> SendAsync<TResult>(
        HttpMethod httpMethod,
        string requestUri)
    {
        var requestMessage = new HttpRequestMessage(httpMethod, requestUri);

        GlobalAsyncHandler.AsyncStart();
            
        HttpResponseMessage responseMessage;
        try
        {
            responseMessage = await HttpClient.SendAsync(requestMessage);
        }
        finally
        {
            GlobalAsyncHandler.AsyncEnd();
        }

        if (responseMessage.StatusCode == System.Net.HttpStatusCode.NoContent)
            return default;

        responseMessage.EnsureSuccessStatusCode();

        return await responseMessage.Content.ReadFromJsonAsync<TResult>(options: _jsonSerializerOptions);
    }

    public async Task SendWithoutResponseAsync<TRequest>(
        HttpMethod httpMethod,
        string requestUri,
        TRequest request) where TRequest : notnull
    {
        var requestMessage = new HttpRequestMessage(httpMethod, requestUri)
        {
            Content = JsonContent.Create(request, options: _jsonSerializerOptions)
        };

        GlobalAsyncHandler.AsyncStart();

        HttpResponseMessage responseMessage;
        try
        {
            responseMessage = await HttpClient.SendAsync(requestMessage);
        }
        finally
        {
            GlobalAsyncHandler.AsyncEnd();
        }

        // Only 200 and 204 pass here, so other success codes such as 201 or 202 also throw, unlike
        // with EnsureSuccessStatusCode.
        if(responseMessage.StatusCode != System.Net.HttpStatusCode.NoContent && responseMessage.StatusCode != System.Net.HttpStatusCode.OK)
        {
            throw new Exception("Yikes!");
        }
    }

    public async Task SendWithoutResponseAsync(
        HttpMethod httpMethod,
        string requestUri)
    {
        // Follows the same flow and status check as the overload with a request body, but the
        // message has no content.
        var requestMessage = new HttpRequestMessage(httpMethod, requestUri);

        GlobalAsyncHandler.AsyncStart();

        HttpResponseMessage responseMessage;
        try
        {
            responseMessage = await HttpClient.SendAsync(requestMessage);
        }
        finally
        {
            GlobalAsyncHandler.AsyncEnd();
        }

        if (responseMessage.StatusCode != System.Net.HttpStatusCode.NoContent && responseMessage.StatusCode != System.Net.HttpStatusCode.OK)
        {
            throw new Exception("Yikes!");
        }
    }

    #endregion
}
