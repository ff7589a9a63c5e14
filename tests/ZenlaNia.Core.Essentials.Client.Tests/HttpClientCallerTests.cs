/*
 * Exercises the IHttpClientCaller resolved from TestHost against a RecordingHandler, which
 * captures each request with its body and replies with the status in _status. Every reply except
 * 204 carries a JSON Reply with Total 3. xUnit creates a new instance for each test, so _status,
 * _authState and the handler start fresh every time. The class is in the http collection, and
 * xUnit does not run tests of one collection in parallel, which matters because
 * GlobalAsyncHandler.TasksChanged is a static event.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZenlaNia.Core.Shared;
using ZenlaNia.Core.Shared.ApiClient;

namespace ZenlaNia.Core.Essentials.Client.Tests;

[Collection("http")]
public class HttpClientCallerTests
{
    private readonly TokenState _authState = new();
    private HttpStatusCode _status = HttpStatusCode.OK;
    private readonly RecordingHandler _handler;
    private readonly IHttpClientCaller _caller;

    public HttpClientCallerTests()
    {
        // Reads _status when each reply is built, so a test can change the status after
        // construction.
        _handler = new RecordingHandler(_ => _status == HttpStatusCode.NoContent ? new HttpResponseMessage(_status) : new HttpResponseMessage(_status) { Content = JsonContent.Create(new Reply { Total = 3 }) });
        _caller = TestHost.Services(_handler, _authState).GetRequiredService<IHttpClientCaller>();
    }

    public class Reply
    {
        public int Total { get; set; }
    }

    [Fact]
    public async Task SendAsync_posts_camel_case_json_with_the_headers_and_reads_the_reply()
    {
        var changes = new List<bool>();
        EventHandler<bool> record = (_, running) => changes.Add(running);
        GlobalAsyncHandler.TasksChanged += record;
        // The caller reads the token when it builds the request, so setting it first gives the
        // header bearer abc.
        _authState.Token.SetItem("abc");

        var reply = await _caller.SendAsync<Reply, Reply>(HttpMethod.Post, "api/things", new Reply { Total = 2 });
        GlobalAsyncHandler.TasksChanged -= record;

        Assert.Equal(3, reply.Total);
        var (request, body) = Assert.Single(_handler.Requests);
        Assert.Equal(HttpMethod.Post, request.Method);
        // Property names are sent in camelCase: total, not Total.
        Assert.Equal("{\"total\":2}", body);
        Assert.Equal("Example-1234", request.Headers.GetValues("x-tradingEntity-id").Single());
        Assert.Equal("bearer abc", request.Headers.Authorization!.ToString());
        // The busy flag is raised once and lowered once around the call.
        Assert.Equal(new[] { true, false }, changes);
    }

    [Fact]
    public async Task The_bearer_header_follows_the_token()
    {
        _authState.Token.SetItem("abc");
        // A whitespace token replaces abc and results in no Authorization header at all.
        _authState.Token.SetItem(" ");

        await _caller.SendAsync<Reply>(HttpMethod.Get, "api/things");

        Assert.Null(_handler.Requests.Single().Request.Headers.Authorization);
    }

    [Fact]
    public async Task No_content_gives_default()
    {
        _status = HttpStatusCode.NoContent;

        // A 204 gives default, which is null for the Reply class, on both the body-less overload
        // and the overload that sends a body.
        Assert.Null(await _caller.SendAsync<Reply>(HttpMethod.Get, "api/things"));
        Assert.Null(await _caller.SendAsync<Reply, Reply>(HttpMethod.Put, "api/things", new Reply()));
    }

    [Fact]
    public async Task Failed_calls_throw_and_still_end_the_busy_count()
    {
        var changes = new List<bool>();
        EventHandler<bool> record = (_, running) => changes.Add(running);
        GlobalAsyncHandler.TasksChanged += record;
        _status = HttpStatusCode.InternalServerError;

        await Assert.ThrowsAsync<HttpRequestException>(() => _caller.SendAsync<Reply>(HttpMethod.Get, "api/things"));
        await Assert.ThrowsAsync<HttpRequestException>(() => _caller.SendAsync<Reply, Reply>(HttpMethod.Post, "api/things", new Reply()));
        // A second caller whose handler throws checks that the raise and lower pair also happens
        // when sending fails, not only on an error status.
        var offline = TestHost.Services(new RecordingHandler(_ => throw new HttpRequestException("offline")), _authState).GetRequiredService<IHttpClientCaller>();
        await Assert.ThrowsAsync<HttpRequestException>(() => offline.SendWithoutResponseAsync(HttpMethod.Delete, "api/things/1"));
        GlobalAsyncHandler.TasksChanged -= record;

        // Three failing calls give three true,false pairs, so every failure path tested here ends
        // the busy count.
        Assert.Equal(new[] { true, false, true, false, true, false }, changes);
    }

    [Theory]
    [InlineData(HttpStatusCode.OK, false)]
    [InlineData(HttpStatusCode.NoContent, false)]
    [InlineData(HttpStatusCode.Created, true)]
    public async Task The_calls_without_a_response_accept_only_200_and_204(HttpStatusCode status, bool throws)
    {
        _status = status;

        var withBody = await Record.ExceptionAsync(() => _caller.SendWithoutResponseAsync(HttpMethod.Put, "api/things", new Reply()));
        var withoutBody = await Record.ExceptionAsync(() => _caller.SendWithoutResponseAsync(HttpMethod.Delete, "api/things/1"));

        Assert.Equal(throws, withBody is not null);
        Assert.Equal(throws, withoutBody is not null);
        // Both requests are sent even when the first one throws, so a 201 is rejected after the
        // response arrives.
        Assert.Equal(new[] { "PUT", "DELETE" }, _handler.Requests.Select(r => r.Request.Method.Method));
    }
}
