/*
 * Shows a TimeSpan as read-only text in a field whose edit adornment opens a dialog with four
 * numeric inputs. OpenDialog copies Value's days, hours, minutes and seconds into private fields,
 * and the inputs edit only those copies. Save rebuilds Value from the copies and raises
 * ValueChanged. Cancel just hides the dialog, so the copies are thrown away and are overwritten
 * the next time the dialog opens.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers
{
    public class MagicTimeSpan : ComponentBase
    {
        [Parameter]
        public string Label { get; set; }
        
        [Parameter]
        public bool ReadOnly { get; set; }
        
        [Parameter]
        public TimeSpan Value { get; set; } = TimeSpan.Zero;
        
        [Parameter]
        public EventCallback<TimeSpan> ValueChanged { get; set; }
        
        /// <summary>
        /// Working copies edited by the dialog. They are meaningful only between OpenDialog and
        /// Submit or Cancel.
        /// </summary>
        private bool _editVisible;
        private int _days;
        private int _hours;
        private int _minutes;
        private int _seconds;

        private DialogOptions _dialogOptions = new DialogOptions()
        {
            CloseButton = false,
            MaxWidth = MaxWidth.ExtraSmall
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudField>(0);
            builder.AddAttribute(1, "Label", Label);
            builder.AddAttribute(2, "Disabled", ReadOnly);
            // Read-only mode switches to the filled look and shows a helper line. The adornment
            // stays attached, so nothing here stops the dialog from opening.
            builder.AddAttribute(3, "Variant", ReadOnly ? Variant.Filled : Variant.Outlined);
            builder.AddAttribute(4, "HelperText", ReadOnly ? "You cannot edit this field" : "");
            builder.AddAttribute(5, "Adornment", Adornment.End);
            builder.AddAttribute(6, "AdornmentIcon", Icons.Material.Filled.Edit);
            builder.AddAttribute(7, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDialog));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(fieldContent =>
            {
                fieldContent.OpenComponent<MudText>(0);
                fieldContent.AddAttribute(1, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(0, $"{Value.Days}d {Value.Hours}h {Value.Minutes}m {Value.Seconds}s")));
                fieldContent.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudDialog>(9);
            builder.AddAttribute(10, "Options", _dialogOptions);
            builder.AddAttribute(11, "Visible", _editVisible);
            // Keeps _editVisible in step when the dialog changes its own visibility, so the next
            // render does not reopen it.
            builder.AddAttribute(12, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool visible) => _editVisible = visible));
            builder.AddAttribute(13, "DialogContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(0, "<h2>Set Default Value</h2>");
                content.OpenComponent<MudGrid>(1);
                content.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
                {
                    // Base sequence numbers are spaced by 10 because each item uses its base plus
                    // 0, 1 and 2. This keeps the four items' frames distinct. Days has no upper
                    // limit.
                    AddNumberItem(grid, 0, "Days", _days, null, value => _days = value);
                    AddNumberItem(grid, 10, "Hours", _hours, 23, value => _hours = value);
                    AddNumberItem(grid, 20, "Minutes", _minutes, 59, value => _minutes = value);
                    AddNumberItem(grid, 30, "Seconds", _seconds, 59, value => _seconds = value);
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(14, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(0);
                actions.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Cancel")));
                actions.CloseComponent();
                actions.OpenComponent<MudButton>(3);
                actions.AddAttribute(4, "Variant", Variant.Filled);
                actions.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                actions.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Save")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one grid cell holding a MudNumericField&lt;int&gt; with a lower limit of 0 and an
        /// optional upper limit. valueChanged writes straight into one of the working fields.
        /// </summary>
        private void AddNumberItem(RenderTreeBuilder builder, int sequence, string label, int value, int? max, Action<int> valueChanged)
        {
            builder.OpenComponent<MudItem>(sequence);
            // Each cell spans 3 of the grid's 12 columns, so all four inputs fit on one row.
            builder.AddAttribute(sequence + 1, "xs", 3);
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudNumericField<int>>(0);
                item.AddAttribute(1, "Label", label);
                item.AddAttribute(2, "Variant", Variant.Outlined);
                item.AddAttribute(3, "Min", 0);
                // Max is left out for Days so any number of days can be entered. The sequence
                // number 4 is simply skipped in that case.
                if (max.HasValue)
                {
                    item.AddAttribute(4, "Max", max.Value);
                }
                item.AddAttribute(5, "Value", value);
                item.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<int>(this, valueChanged));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Loads the working copies from the current Value before showing the dialog, so it always
        /// opens on the saved value rather than on an earlier unsaved edit.
        /// </summary>
        private void OpenDialog()
        {
            _days = Value.Days;
            _hours = Value.Hours;
            _minutes = Value.Minutes;
            _seconds = Value.Seconds;
            _editVisible = true;
        }

        private async Task Submit()
        {
            // The TimeSpan constructor normalises out-of-range parts. For example, 0 days and 25
            // hours becomes 1.01:00:00.
            Value = new TimeSpan(_days, _hours, _minutes, _seconds);
            await ValueChanged.InvokeAsync(Value);
            // The dialog is hidden only after the parent's callback completes. If that callback
            // throws, the dialog stays open.
            _editVisible = false;
        }

        private void Cancel()
        {
            _editVisible = false;
        }
    }
}
