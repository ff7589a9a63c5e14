/*
 * Tests MagicEditForm inside a CascadingValue that supplies a MagicFormErrorMerger, which collects
 * errors by field key and is built from the snackbar service. Fields() builds Field<Ticket>
 * descriptors whose getters and setters read and write the shared _ticket, with Secret hidden.
 * Submissions go to _submit when a test sets it and are otherwise recorded in _submitted. Tests
 * use this to check validation, the handling of thrown errors, the switch to a fresh item after a
 * create, and cancel.
 */
using System.ComponentModel.DataAnnotations;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm.Exceptions;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm.Validators;
using ZenlaNia.Core.Essentials.Client.Startup;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Tests;

public class MagicEditFormTests : MudTestContext
{
    public class Ticket
    {
        [Required]
        public string Title { get; set; } = "Concert";
        public int Seats { get; set; } = 2;
        public string Secret { get; set; } = "";
    }

    private readonly Ticket _ticket = new();
    private readonly List<Ticket> _submitted = new();
    private readonly MagicFormErrorMerger _merger;
    private Func<Ticket, Task>? _submit;

    public MagicEditFormTests()
    {
        Services.AddMudBlazorFieldHandlers();
        // Built from the container's snackbar, the same instance the tests later inspect for shown
        // messages.
        _merger = new MagicFormErrorMerger(Services.GetRequiredService<ISnackbar>());
    }

    private IEnumerable<Field<Ticket>> Fields()
    {
        var provider = new FieldProvider<Ticket>();
        // Each descriptor's delegates close over _ticket, so editor input changes that field
        // directly. Visible false keeps Secret off the form, which is why only the Title and Seats
        // editors render.
        return provider.GetFields().Select(field => new Field<Ticket>
        {
            Key = field.Key,
            DisplayName = field.Key,
            Type = field.Type,
            Source = field,
            Required = field.Required,
            SizeHint = FieldSizeHint.Default,
            Visible = field.Key != "Secret",
            GetValue = () => provider.GetValue(_ticket, field.Key)!,
            SetValue = value => provider.SetValue(_ticket, field.Key, value)
        }).ToList();
    }

    private IRenderedComponent<MagicEditForm<Ticket>> RenderForm(Action<ComponentParameterCollectionBuilder<MagicEditForm<Ticket>>>? more = null)
    {
        RenderProviders();
        // The form gets the merger through this cascading value, so it is rendered as the host's
        // child and then found inside the host.
        var host = Render<CascadingValue<MagicFormErrorMerger>>(p => p
            .Add(x => x.Value, _merger)
            .AddChildContent<MagicEditForm<Ticket>>(form =>
            {
                form.Add(x => x.PresetData, _ticket)
                    .Add(x => x.Fields, Fields())
                    .Add(x => x.ShowSubmitButton, true)
                    .Add(x => x.SubmitFunction, ticket => _submit?.Invoke(ticket) ?? Task.Run(() => _submitted.Add(ticket)));
                more?.Invoke(form);
            }));
        return host.FindComponent<MagicEditForm<Ticket>>();
    }

    [Fact]
    public async Task Submits_a_valid_item_once_and_moves_on_to_a_fresh_one()
    {
        var cut = RenderForm();
        Assert.Equal(new[] { "Title", "Seats" }, cut.FindComponents<MudTextField<string>>().Select(f => f.Instance.Label)
            .Concat(cut.FindComponents<MudTextField<int>>().Select(f => f.Instance.Label)));

        cut.FindComponent<MudTextField<int>>().Find("input").Input("4");
        // In the default mode the item counts as new: after one successful submit the form swaps
        // in a fresh instance and sets FreshlyCreated, while the submitted object keeps Seats 4.
        await cut.FindAll("form")[0].SubmitAsync();

        Assert.Same(_ticket, Assert.Single(_submitted));
        Assert.Equal(4, _ticket.Seats);
        Assert.True(cut.Instance.FreshlyCreated);
        Assert.NotSame(_ticket, cut.Instance.ItemInstance);
        Assert.False(cut.FindComponent<SpinnerButton>().Instance.Submitting);
        Assert.False(_merger.AreThereAnyErrors());
    }

    [Fact]
    public async Task Errors_from_the_attributes_or_the_validation_manager_stop_the_submit_and_show_below_their_fields()
    {
        var extra = new MagicFormValidationMap();
        // Edit mode with a ValidationManager whose map the test controls. Anything added to extra
        // fails the next submit, just as an attribute error does.
        var cut = RenderForm(p => p.Add(x => x.EditMode, MagicFormEditMode.Edit).Add(x => x.ValidationManager, new ValidationManager(() => extra)));

        cut.FindComponent<MudTextField<string>>().Find("input").Input("");
        await cut.FindAll("form")[0].SubmitAsync();
        Assert.Empty(_submitted);
        // An error renders in the element whose id is magic-form-error- followed by the field key,
        // and it triggers a scroll through MudBlazor's scroll manager.
        cut.WaitForAssertion(() => Assert.Equal("The Title field is required.", cut.Find("#magic-form-error-Title").TextContent));
        JSInterop.VerifyInvoke("mudScrollManager.scrollIntoView");

        cut.FindComponent<MudTextField<string>>().Find("input").Input("Opera");
        extra.AddToMagicFormErrors("Seats", "Too many seats");
        await cut.FindAll("form")[0].SubmitAsync();
        Assert.Empty(_submitted);
        cut.WaitForAssertion(() => Assert.Equal("Too many seats", cut.Find("#magic-form-error-Seats").TextContent));
        // The Title error is gone once Title is valid, so each submit rebuilds the error set and
        // does not accumulate errors.
        Assert.Empty(cut.FindAll("#magic-form-error-Title"));

        extra.Clear();
        await cut.FindAll("form")[0].SubmitAsync();
        Assert.Single(_submitted);
        // In Edit mode a successful submit keeps the item, so FreshlyCreated stays false.
        Assert.False(cut.Instance.FreshlyCreated);
    }

    [Fact]
    public async Task A_thrown_error_is_recorded_and_rethrown()
    {
        var cut = RenderForm();
        var snackbar = Services.GetRequiredService<ISnackbar>();

        // A ZenlaNiaClientException is stored under unknownerrorkeys and shows no snackbar. The
        // next case shows that any other exception becomes a snackbar instead. Both are rethrown,
        // and the spinner is still reset.
        _submit = _ => throw new ZenlaNiaClientException("Seat taken");
        await Assert.ThrowsAsync<ZenlaNiaClientException>(() => cut.FindAll("form")[0].SubmitAsync());
        Assert.Equal(new[] { "Seat taken" }, _merger.ErrorsFor("unknownerrorkeys"));
        Assert.Empty(snackbar.ShownSnackbars);

        _submit = _ => throw new InvalidOperationException("Server down");
        await Assert.ThrowsAsync<InvalidOperationException>(() => cut.FindAll("form")[0].SubmitAsync());
        Assert.Equal(new[] { "Server down" }, snackbar.ShownSnackbars.Select(s => s.Message));
        Assert.False(cut.FindComponent<SpinnerButton>().Instance.Submitting);
    }

    [Fact]
    public void Cancel_calls_back()
    {
        var cancelled = 0;
        var cut = RenderForm(p => p.Add(x => x.CancelCallback, () => cancelled++));

        cut.FindAll("button").Single(b => b.TextContent == "Cancel").Click();

        Assert.Equal(1, cancelled);
    }
}
