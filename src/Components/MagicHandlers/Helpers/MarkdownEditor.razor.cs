/*
 * Renders a textarea inside a wrapper div and turns it into a JavaScript Markdown editor.
 * OnInitialized calls "injectMde" before any render, and the first OnAfterRenderAsync calls
 * "createMde" with the captured textarea, the initial Value and a .NET object reference. Changes
 * reach the component in two ways. The textarea's own oninput binding only updates Value, while
 * the JS-invokable UpdateValue also raises ValueChanged. Dispose releases the object reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers
{
    public class MarkdownEditor : ComponentBase, IDisposable
    {
        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        private ElementReference _elementReference { get; set; }

        private DotNetObjectReference<MarkdownEditor>? _reference;

        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }


        #region Implementation

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "markdown-editor");
            builder.OpenElement(2, "textarea");
            // Two-way binding: the value is written through BindConverter, and the oninput binder
            // writes typed text back into Value without notifying the parent.
            // SetUpdatesAttributeName tells the renderer which attribute that event updates.
            builder.AddAttribute(3, "Value", BindConverter.FormatValue(Value));
            builder.AddAttribute(4, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => Value = value, Value));
            builder.SetUpdatesAttributeName("Value");
            builder.AddElementReferenceCapture(5, reference => _elementReference = reference);
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            JSRuntime.InvokeVoidAsync("injectMde");
            base.OnInitialized();
        }

        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // The element reference exists only after the first render, so the editor is
                // created here and only once. The stored reference lets Dispose release it.
                JSRuntime.InvokeVoidAsync("createMde", _elementReference, Value, _reference = DotNetObjectReference.Create(this));
            }
            
            return base.OnAfterRenderAsync(firstRender);
        }

        [JSInvokable]
        public async Task UpdateValue(string value)
        {
            // This is the only path that notifies the parent through ValueChanged.
            Value = value;
            await ValueChanged.InvokeAsync(value);
        }

        public void Dispose() => _reference?.Dispose();
        #endregion
    }
}
