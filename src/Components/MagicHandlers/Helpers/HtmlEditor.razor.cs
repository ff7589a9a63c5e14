/*
 * Renders the current Value as raw markup inside a wrapper div, then hands the inner div to
 * JavaScript, which builds an editor over it. OnInitialized calls "injectHtmlEditor" before any
 * render, and the first OnAfterRenderAsync calls "createHtmlEditor" with the captured element and
 * a .NET object reference. Edits come back through the JS-invokable UpdateValue, which stores them
 * and raises ValueChanged. Dispose releases the object reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers
{
    public class HtmlEditor : ComponentBase, IDisposable
    {
        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        private ElementReference _elementReference { get; set; }

        private DotNetObjectReference<HtmlEditor>? _reference;

        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }


        #region Implementation

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "html-editor");
            builder.OpenElement(2, "div");
            // The reference is filled in only once rendering has run, so it is first usable in
            // OnAfterRenderAsync.
            builder.AddElementReferenceCapture(3, reference => _elementReference = reference);
            builder.AddContent(4, (MarkupString)Value);
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            JSRuntime.InvokeVoidAsync("injectHtmlEditor");
            base.OnInitialized();
        }

        protected override Task OnAfterRenderAsync(bool firstRender)
        {

            if (firstRender)
            {
                // This runs only on the first render, so one JS editor is created per instance;
                // the reference is kept in the field so Dispose can release it.
                JSRuntime.InvokeVoidAsync("createHtmlEditor", _elementReference, Value, _reference = DotNetObjectReference.Create(this));
            }

            return base.OnAfterRenderAsync(firstRender);
        }

        
        [JSInvokable]
        public async Task UpdateValue(string value)
        {
            // Value is set before the callback so a re-render triggered by the parent already
            // shows the edited markup.
            Value = value;
            await ValueChanged.InvokeAsync(value);
        }

        public void Dispose() => _reference?.Dispose();

        #endregion
    }
}
