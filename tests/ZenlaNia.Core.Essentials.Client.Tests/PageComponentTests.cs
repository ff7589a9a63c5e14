/*
 * Tests the page-level components: ActivityStatusView switches markup as an ActivityMonitor runs
 * tasks, OverrideLoadingComponent shows an overlay while GlobalAsyncHandler counts a running call,
 * and the header, content and module-script components render their parts. The overlay test
 * touches static state on GlobalAsyncHandler, so it ends its call and clears the handler's event
 * in finally blocks to leave nothing behind for other tests.
 */
using Bunit;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZenlaNia.Core.Essentials.Client.Components;
using ZenlaNia.Core.Essentials.Client.Models;
using ZenlaNia.Core.Shared.ApiClient;
using ZenlaNia.Core.Shared.Client.StateManagement;

namespace ZenlaNia.Core.Essentials.Client.Tests;

/// <summary>
/// Classes in the same xUnit collection do not run in parallel with one another.
/// </summary>
[Collection("http")]
public class PageComponentTests : MudTestContext
{
    [Fact]
    public async Task ActivityStatusView_follows_its_monitor()
    {
        var monitor = new ActivityMonitor();
        var cut = Render<ActivityStatusView>(p => p
            .Add(x => x.Monitor, monitor)
            .Add(x => x.Initializing, "<i>initializing</i>")
            .Add(x => x.Loading, "<i>loading</i>")
            .Add(x => x.Loaded, "<i>loaded</i>"));

        // While the first task runs, the view shows the Initializing markup. A task that runs
        // after one has finished shows Loading, and once that task has finished too the view shows
        // Loaded.
        var first = new TaskCompletionSource<int>();
        var running = monitor.RunTask(first.Task);
        // Each render picks up the monitor's current state before the markup is checked.
        cut.Render();
        cut.MarkupMatches("<i>initializing</i>");

        first.SetResult(1);
        await running;
        var second = new TaskCompletionSource<int>();
        running = monitor.RunTask(second.Task);
        cut.Render();
        cut.MarkupMatches("<i>loading</i>");

        second.SetResult(2);
        await running;
        cut.Render();
        cut.MarkupMatches("<i>loaded</i>");
    }

    /// <summary>
    /// Reports the environment as Production at a fixed base address, for the overlay test.
    /// </summary>
    private class Production : IWebAssemblyHostEnvironment
    {
        public string Environment => "Production";
        public string BaseAddress => "http://localhost/";
    }

    [Fact]
    public async Task OverrideLoadingComponent_covers_the_page_while_calls_run()
    {
        Services.AddSingleton<IWebAssemblyHostEnvironment, Production>();
        var cut = Render<OverrideLoadingComponent>();
        try
        {
            Assert.Empty(cut.FindAll(".overlay__background"));

            // Starting a call through the handler makes the overlay and its spinner appear.
            await cut.InvokeAsync(GlobalAsyncHandler.AsyncStart);
            try
            {
                cut.WaitForElement(".overlay__background .spinner-border");
            }
            finally
            {
                // Ends the call exactly once, so a failed wait leaves no call running for other tests.
                await cut.InvokeAsync(GlobalAsyncHandler.AsyncEnd);
            }
            // Once the call ends, the overlay goes away, which can take a real delay.
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".overlay__background")));
        }
        finally
        {
            // The overlay never unsubscribes; later calls in other tests must not reach this renderer.
            typeof(GlobalAsyncHandler).GetField(nameof(GlobalAsyncHandler.TasksChanged), System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)!.SetValue(null, null);
        }
    }

    /// <summary>
    /// A minimal IModuleScript that carries only its markup string.
    /// </summary>
    private record ModuleScript(string Script) : IModuleScript;

    [Fact]
    public void Page_header_content_and_module_scripts_render_their_parts()
    {
        Services.AddSingleton<IModuleScript>(new ModuleScript("<script src=\"a.js\"></script>"));
        // A whitespace-only script sits beside a real one; the output matches just the real tag.
        Services.AddSingleton<IModuleScript>(new ModuleScript(" "));

        var header = Render<ManagePageHeader>(p => p.Add(x => x.Title, "Orders").Add(x => x.Subtitle, "All of them").AddChildContent("<button>New</button>"));
        var content = Render<ManagePageContent>(p => p.AddChildContent("<p>body</p>"));
        var scripts = Render<ModuleScriptsComponent>();

        Assert.Equal("Orders", header.Find("h4").TextContent);
        Assert.Contains("All of them", header.Markup);
        // The child content goes into the header's last flex cell.
        Assert.Equal("New", header.Find("div.d-flex > div:last-child button").TextContent);
        Assert.Equal("body", content.Find(".mud-card .mud-card-content p").TextContent);
        scripts.MarkupMatches("<script src=\"a.js\"></script>");
    }
}
