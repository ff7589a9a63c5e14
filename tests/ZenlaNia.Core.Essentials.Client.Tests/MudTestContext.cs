using Bunit;
using Bunit.Rendering;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;

namespace ZenlaNia.Core.Essentials.Client.Tests;

/// <summary>
/// A bUnit context with MudBlazor's services and its providers, as a host's layout has them.
/// </summary>
public abstract class MudTestContext : BunitContext, Xunit.IAsyncLifetime
{
    protected MudTestContext()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        // Waits over real delays (the overlay's 400 ms, a search debounce) must hold on a busy machine.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        Services.AddMudServices();
    }

    Task Xunit.IAsyncLifetime.InitializeAsync() => Task.CompletedTask;

    /// <summary>
    /// MudBlazor's services are only asynchronously disposable.
    /// </summary>
    async Task Xunit.IAsyncLifetime.DisposeAsync() => await DisposeAsync();

    protected IRenderedComponent<ContainerFragment> RenderProviders() => Render(builder =>
    {
        builder.OpenComponent<MudPopoverProvider>(0);
        builder.CloseComponent();
        builder.OpenComponent<MudDialogProvider>(1);
        builder.CloseComponent();
        builder.OpenComponent<MudSnackbarProvider>(2);
        builder.CloseComponent();
    });
}
