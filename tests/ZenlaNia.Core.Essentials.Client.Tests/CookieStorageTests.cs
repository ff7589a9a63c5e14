/*
 * Checks the cookie store over bUnit's JS interop. Plain values go to setCookie unchanged, objects
 * go as base64 of their UTF-8 JSON, and a null value calls removeCookie. Reads parse the cookie
 * text back into the requested type.
 */
using System.Text;
using Bunit;
using Xunit;
using ZenlaNia.Core.Essentials.Client.Serialization;

namespace ZenlaNia.Core.Essentials.Client.Tests;

public class CookieStorageTests
{
    /// <summary>
    /// Loose mode answers unplanned JS calls with defaults and still records them in Invocations.
    /// </summary>
    private readonly BunitJSInterop _js = new() { Mode = JSRuntimeMode.Loose };
    private readonly CookieStorage _cookies;

    public CookieStorageTests() => _cookies = new CookieStorage(_js.JSRuntime);

    public record Basket(string Owner, int Items);

    [Fact]
    public void Stores_plain_values_as_they_are_and_objects_as_base64_json()
    {
        _cookies.SetItem("count", 3);
        _cookies.SetItem("basket", new Basket("ada", 2), TimeSpan.FromDays(1));
        _cookies.SetItem("gone", null!);

        var sets = _js.Invocations["setCookie"];
        Assert.Equal(new object?[] { "count", 3, null }, sets[0].Arguments);
        var json = Encoding.UTF8.GetString(Convert.FromBase64String((string)sets[1].Arguments[1]!));
        Assert.Equal("{\"Owner\":\"ada\",\"Items\":2}", json);
        // The expiry is taken one day ahead before this check runs, so it lies a little under
        // DateTime.Now.AddDays(1); the 23-hour lower bound gives slack.
        Assert.InRange((DateTime)sets[1].Arguments[2]!, DateTime.Now.AddHours(23), DateTime.Now.AddDays(1));
        Assert.Equal("gone", Assert.Single(_js.Invocations["removeCookie"]).Arguments[0]);
    }

    [Fact]
    public void Reads_values_back_and_gives_default_for_blank_or_unreadable_cookies()
    {
        _js.Setup<string>("getCookie", "count").SetResult("3");
        _js.Setup<string>("getCookie", "basket").SetResult(Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"Owner\":\"ada\",\"Items\":2}")));
        _js.Setup<string>("getCookie", "blank").SetResult(" ");
        _js.Setup<string>("getCookie", "broken").SetResult("%%%");

        Assert.Equal(3, _cookies.GetItem<int>("count"));
        Assert.Equal(3, _cookies.GetItem<int?>("count"));
        // The text 3 also reads as an enum: DayOfWeek 3 is Wednesday.
        Assert.Equal(DayOfWeek.Wednesday, _cookies.GetItem<DayOfWeek>("count"));
        Assert.Equal(new Basket("ada", 2), _cookies.GetItem<Basket>("basket"));
        Assert.Equal(0, _cookies.GetItem<int>("blank"));
        Assert.Null(_cookies.GetItem<Basket>("broken"));
    }
}
