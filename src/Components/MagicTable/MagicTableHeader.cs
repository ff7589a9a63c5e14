/*
 * Renders a MudTh cell holding a flex row with the label and then SortButtonContent. When
 * Sortable, the label is wrapped in a MudTableSortLabel keyed by SortField. MudTable hands that
 * key to ServerData as the sort label, and each direction change is also reported through OnSort.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using ZenlaNia.Core.Essentials.Client.Components.MagicTable.Models;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicTable
{
    /// <summary>
    /// A header cell of MudTable&lt;TRowType&gt;. When Sortable, its label sorts the table on SortField, so the
    /// table's ServerData gets that SortLabel and direction, and OnSort hears of the new sort.
    /// </summary>
    public class MagicTableHeader<TRowType> : ComponentBase
    {
        [Parameter] public bool Sortable { get; set; }
        [Parameter] public string SortField { get; set; }
        [Parameter] public SortDirection InitialDirection { get; set; }
        [Parameter] public EventCallback<MagicTableSortConfig> OnSort { get; set; }
        [Parameter] public RenderFragment LabelContent { get; set; }
        [Parameter] public RenderFragment SortButtonContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public IDictionary<string, object> Attributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTh>(0);
            // Attributes the caller passes that are not parameters land on the MudTh, such as a
            // class or style.
            builder.AddMultipleAttributes(1, Attributes);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenElement(3, "div");
                cell.AddAttribute(4, "class", "d-flex align-center gap-1");
                if (Sortable)
                {
                    cell.OpenComponent<MudTableSortLabel<TRowType>>(5);
                    // MudTable puts this value in its state's SortLabel when this column sorts.
                    cell.AddAttribute(6, "SortLabel", SortField);
                    cell.AddAttribute(7, "InitialDirection", InitialDirection);
                    // OnSort receives SortField as both PropertyName and Comparator, with the new
                    // direction. For example, a click on a "Price" header gives Price, Price and
                    // Ascending.
                    cell.AddAttribute(8, "SortDirectionChanged", EventCallback.Factory.Create<SortDirection>(this, direction =>
                        OnSort.InvokeAsync(new MagicTableSortConfig { PropertyName = SortField, Comparator = SortField, SortDirection = direction })));
                    cell.AddAttribute(9, "ChildContent", LabelContent);
                    cell.CloseComponent();
                }
                else
                {
                    // Without Sortable, the label is plain content and clicks do not sort.
                    cell.AddContent(10, LabelContent);
                }
                // SortButtonContent comes after the label whether or not the column sorts.
                cell.AddContent(11, SortButtonContent);
                cell.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
