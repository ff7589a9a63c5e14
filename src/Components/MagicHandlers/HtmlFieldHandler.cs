/*
 * Lets form fields in the HTML content format be edited with an HtmlEditor. CanRender picks those
 * fields, and GetRenderFragment binds the editor to the caller's getValue and setValue delegates,
 * so the caller still owns reading and writing the item.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers;
using ZenlaNia.Core.FieldProviderPattern;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers
{
    public class HtmlFieldHandler : IMagicFieldHandler
    {
        public bool CanRender(Field field)
        {
            // Only this exact string matches, because string == compares ordinally and is
            // case-sensitive.
            return field.ContentFormat != null && field.ContentFormat == "HtmlContentFormat";
        }

        public RenderFragment GetRenderFragment(FieldBase field, object item, Func<object> getValue, Action<object> setValue)
        {
            return builder =>
            {
                var i = 0;
                builder.OpenComponent(i, typeof(HtmlEditor));
                builder.AddAttribute(i++, nameof(HtmlEditor.Value), getValue());
                // Each edit passes the editor's string straight to setValue, which accepts it
                // because Action<object> converts to Action<string> through delegate
                // contravariance.
                builder.AddAttribute(i++, nameof(HtmlEditor.ValueChanged), EventCallback.Factory.Create<string>(this, setValue));
                builder.CloseComponent();
            };
        }
    }
}
