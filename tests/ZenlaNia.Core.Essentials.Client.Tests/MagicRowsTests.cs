/*
 * Tests MagicRows<Stock> as a server-paged table over twelve in-memory stocks, S01 to S12, with
 * prices 1 to 12 and a page size of 5. ServerReload slices _stocks by the requested page. It also
 * records each TableState together with the component's search text and active filters at that
 * moment, so tests can inspect what the host was asked for. RenderRows waits for the first page of
 * five rows. The tests then drive sorting, paging, selection, bulk edit, filters and row
 * scrolling, reading popup content from the providers tree kept in _providers.
 */
using Bunit;
using MudBlazor;
using Xunit;
using ZenlaNia.Core.CriteriaModule.Shared;
using ZenlaNia.Core.CriteriaModule.Shared.Enums;
using ZenlaNia.Core.Essentials.Client.Components.MagicTable;
using ZenlaNia.Core.Essentials.Client.Components.MagicTable.Models;

namespace ZenlaNia.Core.Essentials.Client.Tests;

public class MagicRowsTests : MudTestContext
{
    public class Stock
    {
        public string Name { get; set; } = "";
        public decimal Price { get; set; }
        public DateTime ListedOn { get; set; }
    }

    /// <summary>
    /// Zero-padded names keep S01 to S12 in order, and each price equals its index.
    /// </summary>
    private readonly List<Stock> _stocks = Enumerable.Range(1, 12).Select(i => new Stock { Name = $"S{i:00}", Price = i }).ToList();
    /// <summary>
    /// One entry per ServerReload call, in call order.
    /// </summary>
    private readonly List<(TableState State, string? Search, List<CriteriaRowRequest> Filters)> _reloads = new();
    private IRenderedComponent<MagicRows<Stock>>? _cut;

    /// <summary>
    /// A Price greater-than-5 criterion used as a preset filter. Tests copy it with another
    /// Identifier to get the same filter on a different column.
    /// </summary>
    private static readonly CriteriaRowRequest PriceOver5 = new("Price", CriteriaLogicalOperator.And, new CriteriaFilterCriteriaRequestNumeric
    {
        Value = new ExpressionFactory.CriteriaNodeNumber { Value = 5 },
        Name = "over",
        DataType = CriteriaConditionDataType.Numeric,
        CriteriaComparisonType = CriteriaComparator.GreaterThan
    });

    private IRenderedComponent<MagicRows<Stock>> RenderRows(Action<ComponentParameterCollectionBuilder<MagicRows<Stock>>>? more = null)
    {
        _providers = RenderProviders();
        _cut = Render<MagicRows<Stock>>(p =>
        {
            p.Add(x => x.PageSize, 5)
             .Add(x => x.ServerReload, state =>
             {
                 // _cut may still be null while Render is running, so the null-conditionals then
                 // give a null search and an empty filter list.
                 _reloads.Add((state, _cut?.Instance.SearchText, _cut?.Instance.ActiveFilters.ToList() ?? new()));
                 // Page 1 with size 5 skips 5 items and returns S06 to S10, and TotalItems 12
                 // makes three pages.
                 return Task.FromResult(new TableData<Stock> { Items = _stocks.Skip(state.Page * state.PageSize).Take(state.PageSize), TotalItems = _stocks.Count });
             })
             .Add(x => x.RowContent, stock => $"<td class=\"name\">{stock.Name}</td>");
            more?.Invoke(p);
        });
        _cut.WaitForAssertion(() => Assert.Equal(5, _cut.FindAll("td.name").Count));
        return _cut;
    }

    [Fact]
    public void Shows_the_host_rows_under_a_sortable_header_per_property()
    {
        var cut = RenderRows();

        // Headers come from the property names, with ListedOn shown as Listed on.
        Assert.Equal(new[] { "Name", "Price", "Listed on" }, cut.FindAll("th").Select(th => th.TextContent.Trim()));
        Assert.Equal("S01", cut.Find("td.name").TextContent);

        // The second sort label belongs to Price, and clicking it reloads with an ascending sort
        // on Price.
        cut.FindAll(".mud-table-sort-label")[1].Click();
        cut.WaitForAssertion(() => Assert.Equal(("Price", SortDirection.Ascending), (_reloads.Last().State.SortLabel, _reloads.Last().State.SortDirection)));

        // Next page asks for page 1, whose first row is S06.
        cut.Find("button[aria-label='Next page']").Click();
        cut.WaitForAssertion(() => Assert.Equal("S06", cut.Find("td.name").TextContent));
    }

    [Fact]
    public async Task Bulk_edit_hands_the_selected_rows_and_field_to_the_host()
    {
        BulkEditMagicRowsPayload<Stock>? payload = null;
        var cut = RenderRows(p => p
            .Add(x => x.CanSelectMultiple, true)
            .Add(x => x.FieldsToUpdateOnBulkEdit, new object[] { "Price" })
            .Add(x => x.BulkEditFieldsModal, bulk => payload = bulk));

        // Checking the first and third rows selects S01 and S03, shown as 2 selected.
        cut.FindAll("tbody input[type=checkbox]")[0].Change(true);
        cut.FindAll("tbody input[type=checkbox]")[2].Change(true);
        cut.WaitForAssertion(() => Assert.Contains("2 selected", cut.Find("label").TextContent));
        var bulkEdit = cut.FindComponents<MudSelect<string>>().Single(s => s.Instance.Label == "Bulk Edit");
        // Choosing a field in the Bulk Edit select hands the host a payload with that field and
        // the selected items.
        await cut.InvokeAsync(() => bulkEdit.Instance.ValueChanged.InvokeAsync("Price"));

        Assert.Equal("Price", payload!.Field);
        // The names are sorted before the comparison, so the payload's own order does not matter.
        Assert.Equal(new[] { "S01", "S03" }, payload.Items.Cast<Stock>().Select(s => s.Name).OrderBy(n => n));
    }

    [Fact]
    public async Task Search_text_and_filters_reach_the_host_and_reloading_clears_the_selection()
    {
        // The same criterion on Name, merged into every request.
        var extra = PriceOver5 with { Identifier = "Name" };
        var cut = RenderRows(p => p
            .Add(x => x.CanSelectMultiple, true)
            .Add(x => x.AdditionalTableCriteriaToMergeOnRequest, new List<CriteriaRowRequest> { extra })
            .Add(x => x.OverrideCriteriaOnQueryParams, () => new[] { PriceOver5 }));
        // The query-param override makes Price filtered from the start, which shows as its filter
        // icon turning Primary.
        cut.WaitForAssertion(() => Assert.Equal(Color.Primary, PriceFilter(cut).Instance.Color));

        cut.Find("input[placeholder='Quick Search']").Input("S1");
        cut.WaitForAssertion(() => Assert.Equal("S1", _reloads.Last().Search));
        // The override's filters come first, followed by the merged extra one.
        Assert.Equal(new[] { PriceOver5, extra }, _reloads.Last().Filters);

        cut.FindAll("tbody input[type=checkbox]")[0].Change(true);
        // Reloading with new filters replaces the override's Price filter with ListedOn, keeps the
        // merged Name filter, and leaves selection mode.
        await cut.InvokeAsync(() => cut.Instance.ReloadTableData(new[] { PriceOver5 with { Identifier = "ListedOn" } }));

        Assert.Equal(new[] { "ListedOn", "Name" }, _reloads.Last().Filters.Select(f => f.Identifier));
        Assert.False(cut.Instance.IsTableInSelectedMode);
    }

    [Fact]
    public async Task Reloading_goes_to_the_page_and_sort_asked_for()
    {
        // PageNumber 1 starts on the second page, so Next goes to page 2, whose first row is S11.
        var cut = RenderRows(p => p.Add(x => x.PageNumber, 1));
        cut.Find("button[aria-label='Next page']").Click();
        cut.WaitForAssertion(() => Assert.Equal("S11", cut.Find("td.name").TextContent));

        // goToPage: true reloads on PageNumber 1 instead of staying on page 2, sorted by Price
        // descending. The host ignores the sort, so page 1 shows S06 again.
        await cut.InvokeAsync(() => cut.Instance.ReloadTableData(goToPage: true, tableSortConfig: new() { PropertyName = "Price", Comparator = "Price", SortDirection = SortDirection.Descending }));

        cut.WaitForAssertion(() => Assert.Equal((1, "Price", SortDirection.Descending), (_reloads.Last().State.Page, _reloads.Last().State.SortLabel, _reloads.Last().State.SortDirection)));
        cut.WaitForAssertion(() => Assert.Equal("S06", cut.Find("td.name").TextContent));
    }

    [Fact]
    public async Task A_column_filter_opens_applies_and_clears()
    {
        var cut = RenderRows();
        await cut.InvokeAsync(() => cut.Instance.ReloadTableData(new[] { PriceOver5 }));
        var priceFilter = () => PriceFilter(cut);
        Assert.Equal(Color.Primary, priceFilter().Instance.Color);

        // The filter button opens a popup in the providers tree. Apply keeps the criterion as it
        // was and causes exactly one reload.
        priceFilter().Find("button").Click();
        cut.WaitForAssertion(() => Assert.NotEmpty(Providers().FindAll(".filterPopup button")));
        var reloads = _reloads.Count;
        Providers().FindAll(".filterPopup button").Single(b => b.TextContent == "Apply").Click();
        cut.WaitForAssertion(() => Assert.Equal(reloads + 1, _reloads.Count));
        var kept = Assert.Single(_reloads.Last().Filters);
        var criteria = Assert.IsType<CriteriaFilterCriteriaRequestNumeric>(kept.FilterCriteria);
        Assert.Equal(("Price", 5m, CriteriaComparator.GreaterThan, "over"), (kept.Identifier, criteria.Value!.Value, criteria.CriteriaComparisonType, criteria.Name));
        Assert.Equal(Color.Primary, priceFilter().Instance.Color);

        priceFilter().Find("button").Click();
        cut.WaitForAssertion(() => Assert.NotEmpty(Providers().FindAll(".filterPopup button")));
        // The popup's first button clears the filter: the table reloads with no filters and the
        // icon goes back to Default.
        Providers().FindAll(".filterPopup button")[0].Click();
        cut.WaitForAssertion(() => Assert.Empty(_reloads.Last().Filters));
        Assert.Equal(Color.Default, priceFilter().Instance.Color);
    }

    private IRenderedComponent<Bunit.Rendering.ContainerFragment> Providers() => _providers!;

    /// <summary>
    /// Index 1 picks the second filter icon, which belongs to Price, the second column.
    /// </summary>
    private static IRenderedComponent<MudIconButton> PriceFilter(IRenderedComponent<MagicRows<Stock>> cut) =>
        cut.FindComponents<MudIconButton>().Where(b => b.Instance.Icon == Icons.Material.Filled.Filter).ElementAt(1);
    private IRenderedComponent<Bunit.Rendering.ContainerFragment>? _providers;

    /// <summary>
    /// Exposes the protected ScrollTableRowToView and asks for a scroll during initialisation,
    /// before the table has rendered.
    /// </summary>
    public class ScrollingRows : MagicRows<Stock>
    {
        protected override void OnInitialized()
        {
            base.OnInitialized();
            _ = ScrollTableRowToView(Guid.Parse("7b0e1c7e-0000-4000-8000-000000000001"));
        }

        public Task Scroll(Guid rowId) => ScrollTableRowToView(rowId);
    }

    [Fact]
    public async Task A_row_asked_for_is_scrolled_into_view_after_a_render()
    {
        RenderProviders();
        var cut = Render<ScrollingRows>(p => p.Add(x => x.CanSelectMultiple, true).Add(x => x.ServerReload, _ => Task.FromResult(new TableData<Stock>())));

        // The scroll made during initialisation reaches JS after the render, with the row id as
        // the first argument.
        Assert.Equal("7b0e1c7e-0000-4000-8000-000000000001", JSInterop.VerifyInvoke("ScrollRowIntoViewMultiSelect").Arguments[0]);
        await cut.InvokeAsync(() => cut.Instance.Scroll(Guid.Parse("7b0e1c7e-0000-4000-8000-000000000002")));
        // The later scroll is the second invocation, at index 1.
        cut.WaitForAssertion(() => Assert.Equal("7b0e1c7e-0000-4000-8000-000000000002", JSInterop.VerifyInvoke("ScrollRowIntoViewMultiSelect", 2)[1].Arguments[0]));
    }
}
