/*
 * Checks MagicTable against an in-memory set of trades. Every load the table makes goes through
 * the Load callback, which records each SearchReaderRequest and answers with one filtered, sorted
 * page. The tests read the last recorded request to check paging, sorting and searching, read the
 * query string for the table's state, and read the rendered rows for column overrides, text
 * cutting and deleting. Load and the tests share the `_trades` list: a delete removes rows from
 * it, so the next load no longer returns them.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;
using ZenlaNia.Core.Essentials.Client.Components.MagicTable;
using ZenlaNia.Core.FieldProviderPattern;
using ZenlaNia.Core.SearchReaderPattern;
using Column = ZenlaNia.Core.Essentials.Client.Components.MagicTable.Column<ZenlaNia.Core.Essentials.Client.Tests.MagicTableTests.Trade>;

namespace ZenlaNia.Core.Essentials.Client.Tests;

public class MagicTableTests : MudTestContext
{
    public class Trade
    {
        public string Name { get; set; } = "";
        public decimal Price { get; set; }
        public string Notes { get; set; } = "";
    }

    /// <summary>
    /// Trades 1 to 25 are named T01 to T25, with Price equal to the number and Notes made of that
    /// many 'n' characters, so T10 has ten. Ascending source order is ascending by both name and
    /// price.
    /// </summary>
    private readonly List<Trade> _trades = Enumerable.Range(1, 25)
        .Select(i => new Trade { Name = $"T{i:00}", Price = i, Notes = new string('n', i) }).ToList();
    private readonly List<SearchReaderRequest> _requests = new();

    /// <summary>
    /// Filters by substring, where an empty pattern matches every name. It reverses the order only
    /// for exactly "Price DESC", so " ASC" and "Price ASC" both keep source order. It then pages
    /// with Skip and Take. TotalElements is the filtered count before paging, so the table can size
    /// its pager.
    /// </summary>
    private Task<SearchResult<Trade>> Load(SearchReaderRequest request)
    {
        _requests.Add(request);
        var rows = _trades.Where(t => t.Name.Contains(request.SearchPattern)).ToList();
        if (request.SortBy == "Price DESC")
            rows.Reverse();
        return Task.FromResult(new SearchResult<Trade> { Content = rows.Skip(request.Skip).Take(request.Take).ToList(), TotalElements = rows.Count });
    }

    /// <summary>
    /// Renders MudBlazor's providers first. Every table gets Load, a FieldProvider for Trade and a
    /// cut-off length of 8 characters; `more` can add parameters on top of these.
    /// </summary>
    private IRenderedComponent<MagicTable<Trade>> RenderTable(Action<ComponentParameterCollectionBuilder<MagicTable<Trade>>>? more = null)
    {
        RenderProviders();
        return Render<MagicTable<Trade>>(p =>
        {
            p.Add(x => x.LoadData, Load).Add(x => x.FieldProvider, new FieldProvider<Trade>()).Add(x => x.MaxStringLength, 8);
            more?.Invoke(p);
        });
    }

    /// <summary>
    /// Packs a request into "Skip/Take/SortBy/SearchPattern", so one string comparison checks all
    /// four fields.
    /// </summary>
    private static string Request(SearchReaderRequest r) => $"{r.Skip}/{r.Take}/{r.SortBy}/{r.SearchPattern}";

    [Fact]
    public void Pages_sorts_and_searches_through_LoadData_and_mirrors_the_state_in_the_address()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        var cut = RenderTable();
        cut.WaitForAssertion(() => Assert.Equal(10, cut.FindAll("tbody tr").Count));
        // The first load asks for page one of 10, with no sort column (only the direction " ASC")
        // and no search text.
        Assert.Equal("0/10/ ASC/", Request(_requests.Last()));
        // With no Show or Column given, the headers follow Trade's properties in order, in a
        // single header row.
        Assert.Equal(new[] { "Name", "Price", "Notes" }, cut.FindAll("thead th").Select(th => th.TextContent.Trim()));
        Assert.Single(cut.FindAll("thead tr"));

        // Index 1 is the Price column's sort label.
        cut.FindAll(".mud-table-sort-label")[1].Click();
        cut.WaitForAssertion(() => Assert.Equal("0/10/Price ASC/", Request(_requests.Last())));

        // "T2" matches T20 to T25 but not T02, so six rows come back, and the search starts from
        // the first page again.
        cut.Find(".mud-toolbar input").Input("T2");
        cut.WaitForAssertion(() => Assert.Equal("0/10/Price ASC/T2", Request(_requests.Last())));
        cut.WaitForAssertion(() => Assert.Equal(6, cut.FindAll("tbody tr").Count));

        cut.Find(".mud-toolbar input").Input("T");
        cut.WaitForAssertion(() => Assert.Equal("0/10/Price ASC/T", Request(_requests.Last())));
        cut.Find("button[aria-label='Next page']").Click();
        cut.WaitForAssertion(() => Assert.Equal("10/10/Price ASC/T", Request(_requests.Last())));
        // The table writes each state field under the row type's name as a prefix, and the space
        // in the sort is encoded as %20.
        Assert.Equal("http://localhost/?Trade.Take=10&Trade.SearchPattern=T&Trade.Skip=10&Trade.SortBy=Price%20ASC", navigation.Uri);
    }

    [Fact]
    public void Starts_from_the_state_in_the_address()
    {
        // The address asks for pages of 5, skipping 10, sorted by price descending, with search
        // text "T".
        Services.GetRequiredService<NavigationManager>().NavigateTo("/?Trade.Take=5&Trade.Skip=10&Trade.SortBy=Price%20DESC&Trade.SearchPattern=T");

        var cut = RenderTable();

        // Single shows the table loads once, straight from the address, not first with defaults.
        cut.WaitForAssertion(() => Assert.Equal("10/5/Price DESC/T", Request(_requests.Single())));
        // Descending order gives T25 down to T01; skipping 10 starts the page at T15.
        Assert.Equal("T15", cut.Find("tbody tr td").TextContent.Trim());

        cut.Find("button[aria-label='Next page']").Click();
        cut.WaitForAssertion(() => Assert.Equal("15/5/Price DESC/T", Request(_requests.Last())));
    }

    [Fact]
    public void Columns_override_cells_long_text_is_cut_and_selected_rows_are_deleted()
    {
        var deleted = new List<Trade>();
        // The delete callback records the rows and removes them from the backing list, so the
        // reload after it no longer returns them. Show leaves Price out, and the Column replaces
        // the Name cell with a link under the header "Trade".
        var cut = RenderTable(p => p
            .Add(x => x.EnableCheckbox, true)
            .Add(x => x.DeleteList, trades => { deleted.AddRange(trades); _trades.RemoveAll(trades.Contains); return Task.CompletedTask; })
            .Add(x => x.Show, "Name, Notes")
            .AddChildContent<Column>(c => c
                .Add(x => x.Key, "Name")
                .Add(x => x.DisplayName, "Trade")
                .Add(x => x.ChildContent, (RenderFragment<Trade>)(trade => b =>
                {
                    // Builds the link by hand in the render tree: the component, its Href, then
                    // its text as ChildContent.
                    b.OpenComponent<MagicTableLink>(0);
                    b.AddAttribute(1, "Href", $"/trades/{trade.Name}");
                    b.AddAttribute(2, "ChildContent", (RenderFragment)(l => l.AddContent(0, trade.Name)));
                    b.CloseComponent();
                }))));
        cut.WaitForAssertion(() => Assert.Equal(10, cut.FindAll("tbody tr").Count));

        // Header cells with no text are dropped before comparing.
        Assert.Equal(new[] { "Trade", "Notes" }, cut.FindAll("thead th").Select(th => th.TextContent.Trim()).Where(t => t != ""));
        var link = cut.Find("tbody tr:nth-child(1) a");
        Assert.Equal(("/trades/T01", "T01"), (link.GetAttribute("href"), link.TextContent));
        Assert.Contains("mud-link-underline-always", link.ClassName);
        // Cell 2 is Notes. Row 9 is T10, whose ten n's exceed the limit of 8, so 5 characters plus
        // "..." make 8. Row 7, T08, has exactly 8 and stays whole.
        Assert.Equal("nnnnn...", cut.FindAll("tbody tr")[9].QuerySelectorAll("td")[2].TextContent.Trim());
        Assert.Equal("nnnnnnnn", cut.FindAll("tbody tr")[7].QuerySelectorAll("td")[2].TextContent.Trim());

        cut.FindAll("tbody tr input[type=checkbox]")[0].Change(true);
        cut.FindAll("tbody tr input[type=checkbox]")[1].Change(true);
        cut.FindAll("button").Single(b => b.TextContent.StartsWith("Delete Selected")).Click();

        // The second request is the reload that follows the delete.
        cut.WaitForAssertion(() => Assert.Equal(2, _requests.Count));
        Assert.Equal(new[] { "T01", "T02" }, deleted.Select(t => t.Name));
        cut.WaitForAssertion(() => Assert.Equal("T03", cut.Find("tbody tr a").TextContent));
    }
}
