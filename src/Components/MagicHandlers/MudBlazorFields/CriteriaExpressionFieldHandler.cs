/*
 * Renders a CriteriaBuilder for fields typed ICriteriaExpression. The field's underlying source
 * must be a property carrying CriteriaSchemaContextAttribute, because that attribute's SchemaName
 * tells the builder which schema to edit against. Both checks run when GetRenderFragment is
 * called, so a misconfigured field throws then, before anything is rendered. The returned fragment
 * reads the value through getValue on each render and passes builder changes to setValue.
 */
using System.Reflection;
using Microsoft.AspNetCore.Components;
using ZenlaNia.Core.CriteriaModule.Shared;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;
using ZenlaNia.Core.FieldProviderPattern;
using Olympic.Modules.CriteriaBuilder;
using Field = ZenlaNia.Core.FieldProviderPattern.Field;
using ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicHandlers.MudBlazorFields
{
    public class CriteriaExpressionFieldHandler : IMagicFieldHandler
    {
        public bool CanRender(Field field)
        {
            // Only an exact ICriteriaExpression property type is accepted, not types that
            // implement it.
            return field.Type == typeof(ICriteriaExpression);
        }

        public RenderFragment GetRenderFragment(FieldBase field, object item, Func<object?> getValue, Action<object?> setValue)
        {
            // Fields whose underlying source is not a PropertyInfo, including a null source, fall
            // to the else branch and throw.
            if (field.Source?.Source is PropertyInfo propertyInfo) {
                // The attribute is read once here and captured by the fragment, so its SchemaName
                // is fixed for that fragment.
                var criteriaSchemaAttribute = propertyInfo.GetCustomAttribute<CriteriaSchemaContextAttribute>();

                if (criteriaSchemaAttribute == null)
                {
                    throw new Exception("Can't render an editor for criteria: " + field.Key + ".  Missing CriteriaSchemaContext attribute.");
                }

                return builder =>
                {
                    var seq = 0;

                    builder.OpenComponent(seq, typeof(ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder.CriteriaBuilder));

                    builder.AddAttribute(seq++, "Value", getValue());
                    // The builder reports a CriteriaExpressionView, and that object is what gets
                    // stored through setValue.
                    builder.AddAttribute(seq++, "ValueChanged", EventCallback.Factory.Create<CriteriaExpressionView>(this, value =>
                        setValue(value) ));
                    
                    builder.AddAttribute(seq++, "SchemaName", criteriaSchemaAttribute.SchemaName);
                    builder.AddAttribute(seq++, "Label", field.DisplayName);
                    builder.AddAttribute(seq++, "ReadOnly", field.IsReadOnly);
                    builder.AddAttribute(seq++, "Required", field.Required);
                    
                    // Unlike the other handlers, editable fields also get a helper line here,
                    // telling the user that group conditions toggle between AND and OR when
                    // clicked.
                    if (field.IsReadOnly)
                    {
                        builder.AddAttribute(seq++, "HelperText", "You cannot edit this field");
                        builder.AddAttribute(seq++, "Variant", MudBlazor.Variant.Filled); // this makes the field look "solid"
                    }
                    else
                    {
                        builder.AddAttribute(seq++, "HelperText", "Group Conditions can be clicked to switch between AND/OR.");
                        builder.AddAttribute(seq++, "Variant", MudBlazor.Variant.Outlined);
                    }
                

                    builder.CloseComponent();
                };
            } else {
                throw new Exception("Can't render an editor for criteria: " + field.Key + ".  The source must be a property with a CriteriaSchemaContext attribute defined.");    
            }
        }
    }
}
