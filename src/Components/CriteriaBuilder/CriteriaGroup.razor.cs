/*
 * Edits one node of a criteria expression tree held in Criteria, which the parent passes down
 * along with the attribute Schema. A node counts as a group when it has an Operands list and its
 * Operator is "and" or "or". Group actions toggle that operator, append an empty subgroup or an
 * attribute leaf, or remove a child, and each then raises CriteriaChanged. Deletion goes upward: a
 * node reports itself through OnDelete, or its Index through OnDeleteBranchAtIndex, and the
 * parent's DeleteBranchHandler removes that child. For leaves, the matching AttributeSchema
 * supplies the operators, dropdown values and parameter slots.
 */
using System;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using ZenlaNia.Core.CriteriaModule.Shared;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Web;
using Olympic.Modules.CriteriaBuilder.Schema;
using ZenlaNia.Core.Shared.Criteria;

namespace ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder
{
    public partial class CriteriaGroup : ComponentBase
    {
        #region Props
        [Parameter]
        public ExpressionFactory.CriteriaNode CriteriaNode { get; set; }

        [Parameter]
        public Action OnSave { get; set; }

        /// <summary>
        /// Shows the node tree as JSON below it, read-only.
        /// </summary>
        [Parameter]
        public bool Debug { get; set; }
        #endregion
        #region Private
        
        private string label = "Enter value";

        private bool _ClearCriteria;

        /// <summary>
        /// Serializing as object makes System.Text.Json write the members of the node's runtime
        /// type, not only those of CriteriaNode.
        /// </summary>
        private string CriteriaTreeJson => JsonSerializer.Serialize<object>(CriteriaNode);
        #endregion
    

        [Parameter] public GroupedSchema Schema { get; set; }
        [Parameter] public CriteriaExpressionView? Criteria { get; set; }
        [Parameter] public int Index { get; set; }
        [Parameter] public bool IsAtTop { get; set; } = false;
        [Parameter] public EventCallback<CriteriaExpressionView> OnDelete { get; set; }
        [Parameter] public EventCallback<int> OnDeleteBranchAtIndex { get; set; }
        [Parameter] public EventCallback CriteriaChanged { get; set; }

        private List<string> GroupedAttributes => Schema.GroupedAttributes.Keys.ToList();
    
        private AttributeSchema? Attribute;

        protected override async Task OnInitializedAsync()
        {
            // The attribute is found by exact name and only once, at initialization, so a later
            // change of Criteria does not refresh it. With no match it stays null, and the getters
            // below return empty lists.
            var attribute = Schema?.Schema.AvailableAttributes.FirstOrDefault(attr => attr.Name == Criteria!.AttributeName);

            if (attribute is not null)
            {
                Attribute = attribute;
            }
            await base.OnInitializedAsync();
        }

        private object? GetParameterInListValue(int parameterListIndex)
        {
            // Null stands for every missing slot: no node, no list, an empty list, or an index
            // past the end.
            if (Criteria is null || Criteria.ParameterValues is null || !Criteria.ParameterValues.Any() || parameterListIndex >= Criteria.ParameterValues.Count)
            {
                return null;
            }
            return Criteria.ParameterValues[parameterListIndex];
        }

        private object? SetParameterInListValue(int parameterListIndex, object? value)
        {
            if (Criteria is not null)
            {
                if (Criteria.ParameterValues is null || !Criteria.ParameterValues.Any())
                {
                    // With no usable list a fresh one is made. A non-null value is preceded by
                    // null padding so it lands at its index; for example, index 2 and "x" give
                    // [null, null, "x"]. A null value leaves the list empty.
                    Criteria.ParameterValues = new List<object>();
                    if (value is not null)
                    {
                        while (Criteria.ParameterValues.Count < parameterListIndex)
                        {
                            Criteria.ParameterValues.Add(null!);
                        }
                        Criteria.ParameterValues.Add(value);
                    }
                }
                else 
                {
                    // Pads until the index exists; for example, [a] with index 3 becomes [a, null,
                    // null, null] before slot 3 is overwritten.
                    while (Criteria.ParameterValues.Count <= parameterListIndex)
                    {
                        Criteria.ParameterValues.Add(null!);
                    }
                    Criteria.ParameterValues[parameterListIndex] = value;
                }
            }
            // Returns what is now stored, read back through the getter, so a null written to an
            // empty list reports null.
            return GetParameterInListValue(parameterListIndex);
        }

        private void SwitchOperator()
        {
            if (!IsGroup(Criteria))
            {
                return;
            }

            // IsGroup has confirmed the operator is "and" or "or", so this flips between the two.
            Criteria!.Operator = Criteria.Operator == "and" ? "or" : "and";
            CriteriaChanged.InvokeAsync();
        }

        private async Task BubbleDelete(CriteriaExpressionView deleteEvent)
        {
            await OnDelete.InvokeAsync(deleteEvent);
        }

        private async Task Delete()
        {
            await OnDelete.InvokeAsync(Criteria);
        }

        private IEnumerable<string> GetOperators()
        {
            return Attribute?.Operations ?? new List<string>();
        }

        private IEnumerable<string> GetValues()
        {
            return Attribute?.Values ?? new List<string>();
        }

        private async void AddGroupOperator()
        {
            if (!IsGroup(Criteria))
            {
                return;
            }
            // The subgroup starts as "and" with an empty Operands list, so IsGroup accepts it and
            // it can take children at once.
            Criteria!.Operands.Add(new CriteriaExpressionView
            {
                Operator = "and",
                Operands = new List<CriteriaExpressionView>()
            });
            await CriteriaChanged.InvokeAsync();
        }
    
        private async void DeleteBranchHandler(int index)
        {
            if (!IsGroup(Criteria)) return;

            // The index comes from a child's OnDeleteBranchAtIndex; RemoveAt throws when it lies
            // outside the list.
            Criteria!.Operands.RemoveAt(index);
            await CriteriaChanged.InvokeAsync();
        }

        private async Task DeleteBranch()
        {
            if (!IsGroup(Criteria)) return;
            await OnDeleteBranchAtIndex.InvokeAsync(Index);
        }
    
        private List<string> GetGroupedAttributes()
        {
            return Schema.GroupedAttributes.Keys.ToList();
        }

        private async void AddAttribute(AttributeSchema attribute)
        {
            if (!IsGroup(Criteria))
            {
                return;
            }

            Criteria!.Operands.Add(BuildCriteria(attribute));
            await CriteriaChanged.InvokeAsync();
        }

        private bool IsGroup(CriteriaExpressionView? criteria)
        {
            // The or pattern binds to Operator alone, so this reads as Operator is ("and" or
            // "or").
            return criteria is not null &&
                   criteria.Operands is not null &&
                   criteria.Operator is "and" or "or";
        }

        private CriteriaExpressionView BuildCriteria(AttributeSchema attribute)
        {
            // First throws when the attribute lists no operations, so an attribute added this way
            // must offer at least one.
            return new CriteriaExpressionView
            {
                Operator = attribute.Operations.First(),
                AttributeName = attribute.Name,
                DisplayName = attribute.DisplayName,
                GroupKey = attribute.GroupingKey,
                Value = GetDefaultValue(attribute),
                ParameterValues = new List<object>()
            };
        }

        private object GetDefaultValue(AttributeSchema attribute)
        {
            // For example, numeric gives 0, and dropdown with values ["A", "B"] gives "A". A
            // dropdown without values, or any other input type, gives "".
            return attribute.InputType switch
            {
                "numeric" => 0,
                "dropdown" => attribute.Values is not null && attribute.Values.FirstOrDefault() is not null ? attribute.Values.FirstOrDefault()! : "",
                _ => ""
            };
        }

        private IEnumerable<(ParameterSchema parameter, int index)> GetParametersInList() 
        {
            // The position paired with each parameter is the slot passed to
            // GetParameterInListValue and SetParameterInListValue.
            return Attribute?.Parameters?.Select((parameter, index) => (parameter, index)) ?? new List<(ParameterSchema parameter, int index)>();
        }

        private string GetCriteriaDisplayName()
        {
            // Falls back to AttributeName when DisplayName is null, empty or whitespace.
            return string.IsNullOrWhiteSpace(Criteria.DisplayName) ? Criteria.AttributeName : Criteria.DisplayName;
        }
    }
}
