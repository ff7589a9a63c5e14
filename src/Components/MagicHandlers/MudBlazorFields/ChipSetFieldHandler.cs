/*
 * Renders an experience-group chip selector for one specific field. CanRender accepts only a list
 * of strings named "ExperienceGroupIds" declared on an ISchedulable type. GetRenderFragment reads
 * the current list once, replaces it with an empty list if its first entry is null, and returns a
 * fragment that renders MagicChipSet. It gives the chip set LoadData as a delegate, so the
 * selector can fetch the groups itself through the management API client that was resolved in the
 * constructor. Chosen ids flow back through setValue.
 */
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using ZenlaNia.Core.CommonModule.Api.Requests;
using ZenlaNia.Core.CommonModule.Api.Responses;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.ExperienceGroupsModule.Data;
using ZenlaNia.Core.ExperienceGroupsModule.Shared;
using ZenlaNia.Core.FieldProviderPattern;
using ZenlaNia.Core.SchedulablePattern;
using Field = ZenlaNia.Core.FieldProviderPattern.Field;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.MudBlazorFields
{
    public class ChipSetFieldHandler : IMagicFieldHandler
    {
        
        IExperienceGroupsManagementApi _experienceGroupsClient;
        IServiceProvider _serviceProvider;

        public ChipSetFieldHandler(IServiceProvider serviceProvider)

        {
            _serviceProvider = serviceProvider;
            // The client is resolved once, from a new scope, at construction. Every later LoadData
            // call reuses that same client.
            _experienceGroupsClient = _serviceProvider.CreateScope().ServiceProvider.GetService<IExperienceGroupsManagementApi>();
        }
        
        /// <summary>
        /// Sends a PagedListRequest with default settings and returns the response's Content list
        /// as is.
        /// </summary>
        public async Task<List<ExperienceGroup>> LoadData()
        {
            var response = await _experienceGroupsClient.List(new PagedListRequest());
            return response.Content;
        }

        public bool CanRender(Field field)
        {
            // All three checks must hold. The key is matched exactly and case-sensitively, and the
            // property's declaring type must implement ISchedulable.
            return field.Type == typeof(IList<string>) && field.Key == "ExperienceGroupIds" && typeof(ISchedulable).IsAssignableFrom((field.Source as PropertyInfo).DeclaringType);
        }

        public RenderFragment GetRenderFragment(FieldBase field, object item, Func<object?> getValue, Action<object?> setValue)
        {
            // Starts empty, so a null current value renders as no chips.
            List<string> listAttribute = new List<string>();
            if (getValue == null)
            {
                // The guard is about the delegate itself, not the value it returns, and it fires
                // before any fragment is built.
                throw new Exception("The getValue function itself is null.");
            }

            if (getValue() != null)
            {
                listAttribute = getValue() as List<string>;
            }
        
            ///don't know why, but sometime one element in the list is null, this situation can happen somehow in IUpdate page case
            if (listAttribute?.Count > 0 && listAttribute[0] == null)
            {
                // A list whose first entry is null is replaced as a whole. For example, [null,
                // "a"] becomes an empty list, dropping "a" as well.
                listAttribute = new List<string>();
            }

            // The fragment captures listAttribute as it was when GetRenderFragment ran, so later
            // renders keep showing that list until a new fragment is requested.
            return builder =>
            {
                var seq = 0;

                builder.OpenComponent(seq, typeof(ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.Helpers.MagicChipSet));

                builder.AddAttribute(seq++, "List", listAttribute);
                builder.AddAttribute(seq++, "ListChanged", EventCallback.Factory.Create<List<string>>(this, value =>
                    setValue(value)));
                // The chip set receives the method rather than data, so it decides when to fetch
                // the group list.
                builder.AddAttribute(seq++, "LoadData", new Func<Task<List<ExperienceGroup>>>(LoadData ));
                builder.AddAttribute(seq++, "Label", field.DisplayName);
                builder.AddAttribute(seq++, "ReadOnly", field.IsReadOnly);
                builder.AddAttribute(seq++, "Required", field.Required);
                
                // Read-only fields get the filled look and a helper line. Editable ones get the
                // outlined look with no helper text.
                if (field.IsReadOnly)
                {
                    builder.AddAttribute(seq++, "Variant", MudBlazor.Variant.Filled); // this makes the field look "solid"
                    builder.AddAttribute(seq++, "HelperText", "You cannot edit this field");
                }
                else
                {
                    builder.AddAttribute(seq++, "Variant", MudBlazor.Variant.Outlined);
                }
                
                builder.CloseComponent();
            };
        }
    }
}
