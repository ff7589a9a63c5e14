/*
 * Edits a nullable DateTime through a date picker, an optional time picker and an optional clear
 * button. Each time the parent sets parameters, Value is split into private date and time parts
 * that feed the pickers. A change in either picker updates its part, and the parts are then joined
 * back into Value and sent through ValueChanged. The clear button resets all three to null and
 * reports null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers
{

    public class MagicDateTime : ComponentBase
    {
        [Parameter]
        public DateTime? Value { get; set; }

        [Parameter]
        public EventCallback<DateTime?> ValueChanged { get; set; }

        [Parameter]
        public bool TimeEnabled { get; set; } = false;

        [Parameter]
        public bool NullableEnabled { get; set; } = false;

        [Parameter]
        public string DateFormat { get; set; } = "d/M/yyyy";

        [Parameter]
        public string TimeFormat { get; set; } = "h:mm tt";

        [Parameter]
        public string DateLabel { get; set; } = "Select Date";

        [Parameter]
        public string TimeLabel { get; set; } = "Select Time";

        [Parameter]
        public bool AmPm { get; set; } = false;

        [Parameter]
        public bool ReadOnly { get; set; }

        [Parameter]
        public Variant Variant { get; set; }

        [Parameter]
        public string? HelperText { get; set; }

        [Parameter]
        public bool Required { get; set; }

        /// <summary>
        /// Split parts of Value. They are filled whenever the parent sets the parameters, so later
        /// changes to Value from the parent are reflected in the pickers.
        /// </summary>
        private DateTime? _date;
        /// <summary>
        /// Filled from Value only when TimeEnabled is set; otherwise it keeps its earlier content
        /// and is not added back into Value.
        /// </summary>
        private TimeSpan? _time;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: flex;");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "padding-right: 5px; flex-grow: 1; ");
            builder.OpenComponent<MudDatePicker>(4);
            builder.AddAttribute(5, "Label", DateLabel);
            builder.AddAttribute(6, "Date", _date);
            builder.AddAttribute(7, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, newDate =>
            {
                _date = newDate;
                CombineDateTime();
            }));
            builder.AddAttribute(8, "DateFormat", DateFormat);
            builder.AddAttribute(9, "Disabled", ReadOnly);
            builder.AddAttribute(10, "HelperText", HelperText);
            builder.AddAttribute(11, "Variant", Variant);
            builder.AddAttribute(12, "Required", Required);
            builder.CloseComponent();
            builder.CloseElement();

            // With TimeEnabled off, no time picker is shown and the combined Value carries a
            // midnight time.
            if (TimeEnabled)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "style", "padding-right: 5px; flex-grow: 1; ");
                builder.OpenComponent<MudTimePicker>(15);
                builder.AddAttribute(16, "Label", TimeLabel);
                builder.AddAttribute(17, "Time", _time);
                builder.AddAttribute(18, "TimeChanged", EventCallback.Factory.Create<TimeSpan?>(this, newTime =>
                {
                    _time = newTime;
                    CombineDateTime();
                }));
                builder.AddAttribute(19, "TimeFormat", TimeFormat);
                builder.AddAttribute(20, "AmPm", AmPm);
                builder.AddAttribute(21, "Disabled", ReadOnly);
                builder.AddAttribute(22, "Variant", Variant);
                builder.AddAttribute(23, "AdornmentIcon", Icons.Material.Filled.Alarm);
                builder.AddAttribute(24, "Required", Required && TimeEnabled);
                builder.CloseComponent();
                builder.CloseElement();
            }

            if (NullableEnabled)
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "style", "margin: auto; ");
                builder.OpenComponent<MudIconButton>(27);
                builder.AddAttribute(28, "Icon", Icons.Material.Filled.RemoveCircle);
                builder.AddAttribute(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NullValues));
                // The clear button is disabled while Value is already null.
                builder.AddAttribute(30, "Disabled", CheckIfNull());
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        protected override void OnParametersSet()
        {
            // Runs on every parameter set, so the picker parts are overwritten with the parent's
            // current Value, including after the parent echoes a change back.
            SplitDateTime();
            base.OnParametersSet();
        }
        private async void NullValues()
        {
            // Checked again here so the clear action does nothing unless the parent enabled it.
            if (NullableEnabled)
            {
                Value = null;
                _date = null;
                _time = null;
                await ValueChanged.InvokeAsync(Value);
            }
        }

        private void SplitDateTime()
        {
            // Value?.Date strips the time, so a Value of D at 14:30 gives a date part of D at
            // midnight and, with TimeEnabled, a time part of 14:30.
            _date = Value?.Date;

            if (TimeEnabled)
            {
                _time = Value?.TimeOfDay;
            }
        }

        private async void CombineDateTime()
        {
            // When neither part has a value, no change is reported. Clearing only the date while a
            // time is set fills in today's date instead.
            if (_date.HasValue || _time.HasValue)
            {
                if (_date is null)
                {
                    // A time picked before any date is placed on today's date.
                    _date = DateTime.Now.Date;
                }

                Value = _date;

                if (TimeEnabled)
                {
                    if (_time is null)
                    {
                        // DateTime.Now.Date.TimeOfDay is always zero, so a missing time becomes
                        // midnight.
                        _time = DateTime.Now.Date.TimeOfDay;
                    }

                    // Adding the TimeSpan to the date gives the combined moment; for example, date
                    // D at midnight plus 14:30 gives D at 14:30.
                    Value = Value + _time;
                }

                await ValueChanged.InvokeAsync(Value);
            }
        }

        /// <summary>
        /// Returns true when Value is null, which is used as the clear button's Disabled flag.
        /// </summary>
        private bool CheckIfNull()
        {
            if (Value is not null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
