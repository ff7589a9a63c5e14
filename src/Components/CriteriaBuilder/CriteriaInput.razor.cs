/*
 * Exposes a value owned by the host through the GetValue and SetValue delegates, converting it to
 * whatever type the editor asks for. A failed conversion is logged to the console and yields the
 * type's default instead of an error.
 */
using Microsoft.AspNetCore.Components;
using Olympic.Modules.CriteriaBuilder.Schema;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Olympic.Conversion;
using ZenlaNia.Core.CriteriaModule.Shared;

namespace ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder
{
    public partial class CriteriaInput: ComponentBase
    {
        [Parameter] public string InputType { get; set; }

        [Parameter] public Func<object> GetValue { get; set; }
        [Parameter] public Func<object, Task> SetValue { get; set; }
        private void SetInputValue<T>(T value)
        {
            // The Task from SetValue is discarded, so this returns before an asynchronous write
            // completes.
            SetValue(value);
        }
        /// <summary>
        /// For example, asking for int on a value that cannot convert gives 0, and asking for a
        /// reference type gives null.
        /// </summary>
        private T? GetInputValue<T>()
        {
            if (ConvertExtended.TryChangeType(GetValue(), typeof(T), out var value))
            {
                return (T)value;
            } 
            else // return an empty T value instead.  Not sure if this is the best answer but it eliminates errors right now.
            {
                System.Console.WriteLine($"Unable to convert: {GetValue()} to {typeof(T).Name}.  Default returned instead.");
                return default;
            }
        }
    
        [Parameter] public IEnumerable<string> DropdownValues { get; set; } = new List<String>();

        [Parameter] public string? Label { get; set; } = "Value";
    }
}
