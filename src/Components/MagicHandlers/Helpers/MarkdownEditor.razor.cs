using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers
{
    public class MarkdownEditor : ComponentBase
    {
        [Inject]
        private IJSRuntime JSRunTime { get; set; }

        private ElementReference _elementReference { get; set; }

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
            builder.AddAttribute(3, "Value", BindConverter.FormatValue(Value));
            builder.AddAttribute(4, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => Value = value, Value));
            builder.SetUpdatesAttributeName("Value");
            builder.AddElementReferenceCapture(5, reference => _elementReference = reference);
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            JSRunTime.InvokeVoidAsync("injectMde");
            base.OnInitialized();
        }

        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                JSRunTime.InvokeVoidAsync("createMde", _elementReference, Value, DotNetObjectReference.Create(this));
            }
            
            return base.OnAfterRenderAsync(firstRender);
        }

        [JSInvokable]
        public void UpdateValue(string value)
        {
            Value = value;
            ValueChanged.InvokeAsync(value);
        }
        #endregion
    }
}
