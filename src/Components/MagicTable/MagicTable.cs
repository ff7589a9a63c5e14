/*
 * Shows a server-paged MudTable whose columns come from a field provider and from Column children,
 * and keeps its paging, sort and search text in the page address. Column children reach the table
 * through a cascading value and register with AddColumn. Each page load goes through the
 * ServerData callback: Search turns the table state into a SearchReaderRequest, runs LoadData
 * under the activity monitor and writes the request into the query string. Navigation events read
 * those query values back into the fields that the next render passes to MudTable.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenlaNia.Core.FieldProviderPattern;
using ZenlaNia.Core.SearchReaderPattern;
using ZenlaNia.Core.Shared.Client.StateManagement;
using Blazored.LocalStorage;
using Humanizer;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicTable
{
    public class MagicTable<TItem> : ComponentBase, IDisposable
    {
        [Inject] NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Search runs every load through this monitor. While it reports loading, cells take the
        /// grey style, and the header's status view gets the skeleton rows as its Initializing
        /// content.
        /// </summary>
        private ActivityMonitor activityMonitor = new ActivityMonitor();

        /// <summary>
        /// Columns are kept in display order: one per provider field, added in OnInitialized, then
        /// each Column child whose key matched none of them.
        /// </summary>
        protected List<Column<TItem>> ColumnElements = new List<Column<TItem>>();
        /// <summary>
        /// This set is kept in step with MudTable's selection through SelectedItems and
        /// SelectedItemsChanged. The delete button reads its count.
        /// </summary>
        private HashSet<TItem> selectedItems = new HashSet<TItem>();
        /// <summary>
        /// This is set by the reference capture after MudTable renders. Refresh and
        /// RenderLoadingRows use it.
        /// </summary>
        private MudTable<TItem> table;
        /// <summary>
        /// These are starting values. HandleLocationChanged may overwrite them from the address
        /// before they are passed to MudTable as RowsPerPage and CurrentPage.
        /// </summary>
        private int rowsPerPage = 10;
        private string loadingFormat = "background-color: lightgray";
        /// <summary>
        /// This stays true until the first request is built. That first request does not rewrite
        /// the address, and it prefers the sort restored from the address.
        /// </summary>
        public bool IsFirstSearch = true;
        /// <summary>
        /// Holds the SortBy text read from the address, such as "Name DESC". It stays null when the
        /// address has none.
        /// </summary>
        private string sortLabel = null;
        private int currentPage = 0;

        public int TotalRecords { get; private set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        public State<SearchResult<TItem>> Items { get; set; } = new State<SearchResult<TItem>>();
        [Parameter] public string SearchPattern { get; set; } = "";
        [Parameter] public Func<SearchReaderRequest, Task<SearchResult<TItem>>> LoadData { get; set; }
        [Parameter] public Func<List<TItem>, Task> DeleteList { get; set; }
        /// <summary>
        /// A comma-separated list of column keys that picks the shown columns and their order. If
        /// it is empty or blank, every visible column is shown.
        /// </summary>
        [Parameter] public string Show { get; set; }
        [Parameter] public string SortKey { get; set; }
        [Parameter] public bool SortDescending { get; set; }
        [Parameter] public bool DisableSearch { get; set; }
        [Parameter] public bool EnableCheckbox { get; set; }
        [Parameter] public FieldProvider<TItem> FieldProvider { get; set; }
        /// <summary>
        /// When this is set, text cells longer than MaxStringLength are cut to that length and end
        /// in "...".
        /// </summary>
        [Parameter] public bool RestrictMaxStringLength { get; set; } = true;
        [Parameter] public int MaxStringLength { get; set; } = 100;

        [Parameter(CaptureUnmatchedValues = true)]
        public IDictionary<string, object> Attributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The children render inside a cascading value of this table so that each Column can
            // find it and register.
            builder.OpenComponent<CascadingValue<MagicTable<TItem>>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, ChildContent)));
            builder.CloseComponent();

            builder.OpenComponent<MudTable<TItem>>(5);
            builder.AddAttribute(6, "Elevation", 0);
            // MudTable calls this for every page change, sort change and reload. The cancellation
            // token is not passed on.
            builder.AddAttribute(7, "ServerData", new Func<TableState, CancellationToken, Task<TableData<TItem>>>((state, _) => Search(state)));
            builder.AddAttribute(8, "Hover", true);
            builder.AddAttribute(9, "Dense", true);
            builder.AddAttribute(10, "MultiSelection", EnableCheckbox);
            builder.AddAttribute(11, "RowsPerPage", rowsPerPage);
            builder.AddAttribute(12, "CurrentPage", currentPage);
            // The string literal "sortLabel" is passed here, not the sortLabel field. The sort
            // restored from the address reaches the requests through MapStateToSearchRequest until
            // a header sorts the table.
            builder.AddAttribute(13, "SortLabel", "sortLabel");
            builder.AddMultipleAttributes(14, Attributes);
            builder.AddAttribute(15, "SelectedItems", selectedItems);
            builder.AddAttribute(16, "SelectedItemsChanged", EventCallback.Factory.Create<HashSet<TItem>>(this, value => { selectedItems = value; }));
            builder.AddAttribute(17, "ToolBarContent", (RenderFragment)(toolbar =>
            {
                if (EnableCheckbox)
                {
                    toolbar.OpenComponent<MudButton>(18);
                    toolbar.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDelete()));
                    // The button is disabled when nothing is selected, and its label shows the
                    // count, as in "Delete Selected (3)".
                    toolbar.AddAttribute(20, "Disabled", selectedItems.Count() == 0);
                    toolbar.AddAttribute(21, "Variant", Variant.Text);
                    toolbar.AddAttribute(22, "Color", Color.Primary);
                    toolbar.AddAttribute(23, "ChildContent", (RenderFragment)(buttonContent =>
                    {
                        buttonContent.AddContent(24, "Delete Selected (");
                        buttonContent.AddContent(25, selectedItems.Count());
                        buttonContent.AddContent(26, ")");
                    }));
                    toolbar.CloseComponent();
                }

                if (!DisableSearch)
                {
                    toolbar.OpenComponent<MudSpacer>(27);
                    toolbar.CloseComponent();
                    toolbar.OpenComponent<MudTextField<string>>(29);
                    toolbar.AddAttribute(30, "Placeholder", "Search");
                    toolbar.AddAttribute(31, "Value", SearchPattern);
                    // Immediate, together with the 200 ms debounce, reports the text after a pause
                    // in typing rather than only on blur.
                    toolbar.AddAttribute(32, "Immediate", true);
                    toolbar.AddAttribute(33, "DebounceInterval", 200d);
                    toolbar.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<string>(this, s => OnSearchFieldEdit(s)));
                    toolbar.AddAttribute(35, "Adornment", Adornment.Start);
                    toolbar.AddAttribute(36, "AdornmentIcon", Icons.Material.Filled.Search);
                    toolbar.AddAttribute(37, "IconSize", Size.Medium);
                    toolbar.CloseComponent();
                }
            }));
            // The header is made of MudTHeadRow rows, which MudTable takes as they are only with CustomHeader.
            builder.AddAttribute(28, "CustomHeader", true);
            builder.AddAttribute(38, "HeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudTHeadRow>(39);
                header.AddAttribute(39, "Checkable", EnableCheckbox);
                header.AddAttribute(40, "ChildContent", (RenderFragment)(headerRow =>
                {
                    foreach (var column in GetColumns())
                    {
                        headerRow.OpenComponent<MudTh>(41);
                        headerRow.AddAttribute(42, "ChildContent", (RenderFragment)(headerCell =>
                        {
                            // Only columns with a sort field get a clickable sort label. Its value
                            // becomes the table state's SortLabel, which MapStateToSearchRequest
                            // turns into SortBy.
                            if (!string.IsNullOrEmpty(column.SortField))
                            {
                                headerCell.OpenComponent<MudTableSortLabel<TItem>>(43);
                                headerCell.AddAttribute(44, "SortLabel", column.SortField);
                                headerCell.AddAttribute(45, "ChildContent", (RenderFragment)(sortContent => sortContent.AddContent(46, column.DisplayName)));
                                headerCell.CloseComponent();
                            }
                            else
                            {
                                headerCell.AddContent(47, column.DisplayName);
                            }
                        }));
                        headerRow.CloseComponent();
                    }
                }));
                header.CloseComponent();

                header.OpenComponent<ActivityStatusView>(49);
                header.AddAttribute(50, "Monitor", activityMonitor);
                header.AddAttribute(51, "Initializing", (RenderFragment)RenderLoadingRows);
                header.CloseComponent();
            }));
            builder.AddAttribute(58, "RowTemplate", (RenderFragment<TItem>)(context => row =>
            {
                foreach (var column in GetColumns())
                {
                    row.OpenComponent<MudTd>(59);
                    row.AddAttribute(60, "Style", activityMonitor.IsLoading ? loadingFormat : "");
                    row.AddAttribute(61, "DataLabel", column.Key);
                    row.AddAttribute(62, "ChildContent", (RenderFragment)(cell =>
                    {
                        // A column with a template renders the template, and GetTextContent then
                        // returns an empty string. A column without one shows the provider's text,
                        // so each cell shows one of the two.
                        cell.AddContent(63, column.ChildContent?.Invoke(context));
                        cell.AddContent(64, " ");
                        cell.AddContent(65, GetTextContent(column, context));
                    }));
                    row.CloseComponent();
                }
            }));
            builder.AddAttribute(66, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudTablePager>(67);
                pager.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(68, component => table = (MudTable<TItem>)component);
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws one row of skeleton cells for each row of the current page size, with one cell per
        /// shown column; for example, a page of 10 with 4 columns gives 10 rows of 4 cells.
        /// </summary>
        private void RenderLoadingRows(RenderTreeBuilder builder)
        {
            for (var row = 0; row < table.RowsPerPage; row++)
            {
                builder.OpenComponent<MudTHeadRow>(52);
                builder.AddAttribute(53, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    for (var col = 0; col < GetColumns().Count(); col++)
                    {
                        rowBuilder.OpenComponent<MudTh>(54);
                        rowBuilder.AddAttribute(55, "ChildContent", (RenderFragment)(cellBuilder =>
                        {
                            cellBuilder.OpenComponent<MudSkeleton>(56);
                            cellBuilder.AddAttribute(57, "Height", "20px");
                            cellBuilder.CloseComponent();
                        }));
                        rowBuilder.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }
        }

        protected override void OnInitialized()
        {
            // Each check throws before any column is built.
            if (this.LoadData == null)
            {
                throw new ArgumentNullException("MagicTable components must be supplied with a 'LoadData' parameter.");
            }

            if (this.FieldProvider == null)
            {
                throw new ArgumentNullException("MagicTable components must be supplied with a 'FieldProvider' parameter.");
            }

            if (this.EnableCheckbox && DeleteList == null)
            {
                throw new ArgumentNullException("If checkboxes are enabled, a 'DeleteList' parameter must be supplied to MagicTable");
            }

            // Each provider field becomes a sortable column keyed by the field's key, with a
            // title-cased display name such as "First Name" for "FirstName".
            foreach (var field in this.FieldProvider.GetFields())
            {
                ColumnElements.Add(new Column<TItem>
                {
                    Key = field.Key,
                    DisplayName = field.Key.Humanize(LetterCasing.Title),
                    Type = field.Type,
                    SortField = field.Key,
                });
            }

            // Restores paging, sort and search from the address before the first load. After that,
            // it keeps them in step with later navigation until the table is disposed.
            NavigationManager.LocationChanged += HandleLocationChanged;
            HandleLocationChanged(this, null);

            base.OnInitialized();
        }

        /// <summary>
        /// Builds the request from the table state and runs LoadData, so the monitor reports
        /// loading until LoadData finishes. It then converts the result into the page that MudTable
        /// shows.
        /// </summary>
        private async Task<TableData<TItem>> Search(TableState state)
        {
            SearchReaderRequest searchRequest = MapStateToSearchRequest(state);
            SearchResult<TItem> result = await activityMonitor.RunTask(LoadData(searchRequest));
            return MapSearchResultToTableData(result);
        }

        /// <summary>
        /// The text is stored before the reload because the reload's request reads SearchPattern.
        /// </summary>
        private async void OnSearchFieldEdit(string text)
        {
            this.SearchPattern = text;
            await Refresh();
        }

        /// <summary>
        /// Deletes a copy of the selection and clears the selection only after the delete finishes.
        /// It then reloads the page.
        /// </summary>
        private async void OnDelete()
        {
            await DeleteList(selectedItems.ToList());
            this.selectedItems.Clear();
            await Refresh();
        }

        /// <summary>
        /// Makes MudTable rerun its server load, which calls Search with the current table state.
        /// </summary>
        public async Task Refresh()
        {
            await this.table.ReloadServerData();
        }

        /// <summary>
        /// Returns the text for a cell without a template: the provider's value as a string, with
        /// null shown as empty. Truncation keeps MaxStringLength - 3 characters and adds "...".
        /// With the default of 100, a 120-character value becomes 97 characters plus "...", 100 in
        /// all, while a value of exactly 100 characters stays whole.
        /// </summary>
        private object GetTextContent(Column<TItem> column, TItem item)
        {
            if (column.ChildContent == null)
            {
                var content = FieldProvider.GetValue(item, column.Key)?.ToString() ?? "";
                if (RestrictMaxStringLength)
                {
                    if (content.Length > MaxStringLength)
                    {
                        content = content.Substring(0, MaxStringLength - 3) + "...";
                    }
                }

                return content;
            }
            return "";
        }

        /// <summary>
        /// Trims the Show keys and matches them case-insensitively, in the order given, skipping
        /// keys that are unknown or hidden. So "email, Name" gives Email and then Name, whatever
        /// their declared order.
        /// </summary>
        private IEnumerable<Column<TItem>> GetColumns()
        {
            if (!string.IsNullOrWhiteSpace(Show))
            {
                var cols = new List<Column<TItem>>();
                var showColumns = Show.Split(",").Select(s => s.Trim()).ToArray();
                for (var i = 0; i < showColumns.Length; i++)
                {
                    var key = showColumns[i];
                    var col = ColumnElements.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.CurrentCultureIgnoreCase));
                    if (col != null && col.Visible)
                    {
                        cols.Add(col);
                    }
                }

                return cols;
            }
            else
            {
                return ColumnElements.Where(p => p.Visible);
            }
        }

        /// <summary>
        /// Merges a declared Column into the column with the same key, comparing keys
        /// case-insensitively. A non-null display name, template or sort field replaces the
        /// existing one, and Visible always replaces it, so a child left at its default of true
        /// shows the column. A new key is appended with a title-cased default name, and the
        /// re-render lets the header and rows pick up the change.
        /// </summary>
        internal void AddColumn(Column<TItem> column)
        {
            var existingColumn = ColumnElements.FirstOrDefault(p => string.Equals(p.Key, column.Key, StringComparison.CurrentCultureIgnoreCase));
            if (existingColumn != null)
            {
                existingColumn.DisplayName = column.DisplayName ?? existingColumn.DisplayName;
                existingColumn.ChildContent = column.ChildContent ?? existingColumn.ChildContent;
                existingColumn.Visible = column.Visible;
                existingColumn.SortField = column.SortField ?? existingColumn.SortField;
            } else
            {
                column.DisplayName = column.DisplayName ?? column.Key.Humanize(LetterCasing.Title);
                ColumnElements.Add(column);
            }

            this.StateHasChanged();
        }
        private SearchReaderRequest MapStateToSearchRequest(TableState state)
        {
            // A SortLabel of "Name" with descending direction gives "Name DESC". Any other
            // direction gives ASC.
            string sortedOn = $"{state.SortLabel} {(state.SortDirection == SortDirection.Descending ? "DESC" : "ASC")}";

            // After the first search, a sort label in the state wins. Otherwise the sort read from
            // the address is used when present, with the state's label as the fallback. Skip
            // counts the rows before the page, so page 2 with a page size of 10 gives Skip 20 and
            // Take 10.
            var searchReaderRequest = new SearchReaderRequest
            {
                SearchPattern = string.IsNullOrEmpty(SearchPattern) ? "" : SearchPattern,
                SortBy = IsFirstSearch == false && state.SortLabel != null ? sortedOn : sortLabel ?? sortedOn,
                Skip = state.Page * state.PageSize,
                Take = state.PageSize
            };
    
            // The instance is created only for its type name, which prefixes this table's query
            // keys, as in "Customer.Skip". TItem therefore needs a public parameterless
            // constructor.
            var tItem = Activator.CreateInstance(typeof(TItem)); 
            Uri uri = new Uri(NavigationManager.Uri);
            // Keeps the query values of everything else and drops this type's old values, so the
            // Add calls below never meet a duplicate key.
            var currentQuery = QueryHelpers.ParseQuery(uri.Query)
                .Where(x => !x.Key.StartsWith(tItem.GetType().Name + "."))
                .ToDictionary(x => x.Key, x => x.Value);
    
            string typeName = tItem.GetType().Name;
            currentQuery.Add(typeName + ".Take", searchReaderRequest.Take.ToString());
            currentQuery.Add(typeName + ".SearchPattern", searchReaderRequest.SearchPattern);
            currentQuery.Add(typeName + ".Skip", searchReaderRequest.Skip.ToString());
            currentQuery.Add(typeName + ".SortBy", searchReaderRequest.SortBy);

            // Later loads replace the address with the path plus the merged query. That raises
            // LocationChanged, which feeds the same values back through HandleLocationChanged.
            if (IsFirstSearch == false)
            {
                NavigationManager.NavigateTo(QueryHelpers.AddQueryString(uri.AbsolutePath, currentQuery.ToDictionary(x => x.Key, x => x.Value.ToString())), false);
            }
    
            IsFirstSearch = false;
    
            return searchReaderRequest;
        }

        /// <summary>
        /// TotalItems is an int, so TotalElements is cast to fit it.
        /// </summary>
        private TableData<TItem> MapSearchResultToTableData(SearchResult<TItem> result)
        {
            return new TableData<TItem>
            {
                Items = result.Content,
                TotalItems = (int)result.TotalElements
            };
        }

        /// <summary>
        /// Copies this type's query values into the fields that the next render and the next
        /// request use. An absent key leaves the current value, and a non-numeric Take or Skip
        /// makes int.Parse throw.
        /// </summary>
        private void HandleLocationChanged(object sender, LocationChangedEventArgs e)
        {
            var tItem = Activator.CreateInstance(typeof(TItem)); 
            string typeName = tItem.GetType().Name;

            Uri uri = new Uri(NavigationManager.Uri);
            var queryParams = QueryHelpers.ParseQuery(uri.Query)
                .Where(x => x.Key.StartsWith(tItem.GetType().Name + "."))
                .ToDictionary(x => x.Key, x => x.Value.ToString());

            if(queryParams.TryGetValue(typeName + ".Take", out string take)){
                rowsPerPage = int.Parse(take!);
            }

            if(queryParams.TryGetValue(typeName + ".SortBy", out string sortBy)){
                sortLabel = sortBy!;
            }

            // Take is read before Skip so the page index uses the restored page size: Take 25 with
            // Skip 50 gives page 2.
            if(queryParams.TryGetValue(typeName + ".Skip", out string skip)){
                currentPage = int.Parse(skip!) / rowsPerPage;
            }

            if(queryParams.TryGetValue(typeName + ".SearchPattern", out var searchPattern)){
                SearchPattern = searchPattern;
            }
        }

        /// <summary>
        /// Detaches the navigation handler, so a disposed table no longer reacts to address
        /// changes.
        /// </summary>
        public void Dispose()
        {
            NavigationManager.LocationChanged -= HandleLocationChanged;
        }
    }
}
