/*
 * Declares a column of the enclosing MagicTable and renders nothing itself. On initialization it
 * checks that it has a parent table and a Key, then registers with that table, which merges it
 * into any column it already built for the same key.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicTable
{
    public class Column<TItem> : ComponentBase
    {
        [Parameter] public RenderFragment<TItem> ChildContent { get; set; }
        [CascadingParameter] private MagicTable<TItem> Parent { get; set; }

        [Parameter] 
        public string Key { get; set; }

        [Parameter]
        public string DisplayName { get; set; }

        [Parameter]
        public string SortField { get; set; }

        /// <summary>
        /// This is not a parameter. The table sets it on the columns it builds from its field
        /// provider.
        /// </summary>
        public Type Type { get; set; }

        [Parameter]
        public bool Visible { get; set; } = true;

        protected override void OnInitialized()
        {
            if (Parent == null)
            {
                throw new ArgumentNullException(nameof(Parent), "Column must exist within a MagicTable");
            }

            if (Key == null)
            {
                throw new ArgumentNullException("Column components must reference a 'Key'");
            }

            Parent.AddColumn(this);

            base.OnInitialized();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }
    }
}
