using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using ZenlaNia.Core.Essentials.Client.Components.MagicTable.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Humanizer;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor.Utilities;
using MudBlazor;
using ZenlaNia.Core.Essentials.Shared;
using ZenlaNia.Core.CriteriaModule.Shared;
using System.Collections.Concurrent;
using ZenlaNia.Core.CriteriaModule.Shared.Enums;
using ZenlaNia.Core.FieldProviderPattern;
using ZenlaNia.Core.Essentials.Client.Components.MagicForm;

namespace ZenlaNia.Core.Essentials.Client.Components.MagicTable;

public partial class MagicRows<TRowType>
{
  #region Inject
  [Inject] private IJSRuntime JS { get; set; }
  [Inject] private NavigationManager NavigationManager { get; set; }
  #endregion
  
   #region Props
  /// <summary>
  /// Called for every page, sort or search change; the table has no local data, so this must be
  /// set.
  /// </summary>
  [Parameter] public Func<TableState, Task<TableData<TRowType>>> ServerReload { get; set; }
  /// <summary>
  /// Renders the cells of one row.
  /// </summary>
  [Parameter] public RenderFragment<TRowType> RowContent { get; set; }
  [Parameter] public int PageSize { get; set; }
  [Parameter] public int PageNumber { get; set; }
  [Parameter] public bool CanSelectMultiple { get; set; }
  [Parameter] public bool SetupFromRoute { get; set; } = true;
  /// <summary>
  /// The model should be calling `MagicTable.ReloadTableData` to force the table to reload with new filter conditions.
  /// This normally is a set of optional filters like snapshot/system provider dropdown
  /// </summary>
  [Parameter] public List<CriteriaRowRequest> AdditionalTableCriteriaToMergeOnRequest { get; set; }
  /// <summary>
  /// Fields in the edit model form to update when an update occurs.
  /// </summary>
  [Parameter] public IEnumerable<object> FieldsToUpdateOnBulkEdit { get; set; }
  /// <summary>
  /// Supply you own context menu to be rendered after the MagicRows default ones. It is recommended that able to you use buttons to trigger
  /// actions that already exist like - MagicTable.ShowContextMenu, MagicTable.ShowConfirmation
  /// </summary>
  [Parameter] public RenderFragment<MagicRowAction<TRowType>> AdditionalContextMenuActions { get; set; }

  /// <summary>
  /// The user must supply the modal field.
  /// </summary>
  [Parameter] public RenderFragment? Modal { get; set; }

  /// <summary>
  /// Every {action| assigned here will override the defaults.
  /// </summary>
  [Parameter] public Action<MagicRowAction<TRowType>> OverrideDefaultRowAction { get; set; } = _ => {};

  /// <summary>
  /// Override the bulk edit modal callback.
  /// </summary>
  [Parameter] public Action<BulkEditMagicRowsPayload<TRowType>> BulkEditFieldsModal { get; set; } = _ => { };

  /// <summary>
  /// Attributes to apply to the row template - setting the tr and td attributes 
  /// </summary>
  [Parameter] public IDictionary<string, object> TableAttributes { get; set; }

  /// <summary>
  /// Anything that needs to run when using the query string setup. These were default criteria. User can still update/select
  /// This can be used to PopulateAndSetCriteriaBuilder.
  /// </summary>
    [Parameter] public Func<IEnumerable<CriteriaRowRequest>>? OverrideCriteriaOnQueryParams { get; set; }
  /// <summary>
  /// Property names and the names shown in their place.
  /// </summary>
  [Parameter] public MagicRowsReconstructor Reconstructor { get; set; } = new();
  /// <summary>
  /// The conditions a column filter can offer.
  /// </summary>
  [Parameter] public List<CriteriaConditionItem> CriteriaConditionList { get; set; } = new();
  /// <summary>
  /// The quick search text, for the host's ServerReload.
  /// </summary>
  public string SearchText => _searchValue;
  /// <summary>
  /// The column filters in force and AdditionalTableCriteriaToMergeOnRequest, for the host's ServerReload.
  /// </summary>
  public IEnumerable<CriteriaRowRequest> ActiveFilters => _filters.Concat(AdditionalTableCriteriaToMergeOnRequest ?? new());
  #endregion
  #region Private

  private Guid? _scrollSelectedItem;
  private string _searchValue = string.Empty;
  private string TableUrl { get; set; } = "";
  private MudTable<TRowType> _table;
  private HashSet<TRowType> SelectedItems = new();
  private TableSelectedItemsWrapper SelectedItemsWrapper { get; set; }
  private bool _setupFromRoute = false;
  private bool SetupFromQueryString { get; set; }
  private MagicTableSortConfig SortConfig { get; set; } = new();
  private List<CriteriaConditionItem> _criteriaBuilderConditionsForSelectedItem = new();

  /// <summary>
  /// One column per public property of the row type, sorted on by its name.
  /// </summary>
  private IEnumerable<MagicRowField> VisibleMagicRowFields => typeof(TRowType).GetProperties()
      .Select(p => new MagicRowField { Identifier = p.Name, Field = p, CanSort = true, CriteriaComparatorType = p.Name });

  //Properties
  private CriteriaItemType _criteriaItemTypeToAddToChild { get; set; }
  /// <summary>
  /// Pairs of (Replacement, RealName) for every replaceable property where both names are present;
  /// entries missing either are dropped.
  /// </summary>
  public List<(string, string)> _exportableFields
  {
      get
      {
          return Reconstructor.ReplacableProperties
              .Where(w => w.Replacement != null && w.RealName != null)
              .Select(s => (s.Replacement!, s.RealName!)).ToList();
      }
  }
  /// <summary>
  /// Matches the sort property against either the real or the replacement name, ignoring case, and
  /// always yields the replacement so MudTable labels the column the user sees. Null when nothing
  /// matches.
  /// </summary>
  private string? ColumnToSortByUserFriendlyName =>
      Reconstructor.ReplacableProperties
          .FirstOrDefault(x =>
              (x.RealName?.Equals(SortConfig.PropertyName, StringComparison.InvariantCultureIgnoreCase) ?? false)
              || (x.Replacement?.Equals(SortConfig.PropertyName, StringComparison.InvariantCultureIgnoreCase) ?? false))
          ?.Replacement;
  private async Task<TableData<TRowType>> ServerReloadInternal(TableState state)
  {
      //Runs server reload that was passed into the table that was passed into the table
      return await ServerReload.Invoke(state);
  }
  
  /// <summary>
  /// List of filtered fields to apply from the query string.
  /// </summary>
  private List<CriteriaRowRequest> _initialFiltersFromQueryString = new();

  private bool _displayBulkEditToolbar;
  private Guid _table_toolBarId = Guid.NewGuid();
  private Guid _searchBox_Id = Guid.NewGuid();
  
  #region CriteriaFilter
  private ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder.CriteriaGroup? _criteriaGroup;
  private ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder.CriteriaGroup? _retrievedCriteriaGroup;
  private CriteriaItemType _criteriaBuilderConditionsTypeName;
  private ExpressionFactory.CriteriaNode _criteriaBuilderConditionData;
  private ElementReference _elementReference;
  private string _elementKey = "";
  private double _left;
  private bool _criteriaFilterOpen = false;
  private bool _criteriaFilterClear = false;
  
  #endregion

  /// <summary>
  /// At most one filter per column identifier; adding a filter first removes any existing one with
  /// the same identifier.
  /// </summary>
  private readonly List<CriteriaRowRequest> _filters = new();

  #endregion
  protected override  void OnInitialized()
  {
      // The wrapper copies the set into its own list, so later changes go through the wrapper, not
      // SelectedItems.
      SelectedItemsWrapper = new(SelectedItems.ToList());

      // Runs on the renderer's dispatcher, before the first render; _setupFromRoute becomes true in
      // both branches, and until then the toolbar, header, rows and pager are not rendered.
      _ = InvokeAsync(() =>
      {
          //Sets up the table filters, table sorts and pagination.
          //Stores `_initialFiltersFromQueryString`.

          SetupFromQueryString = SetupFromRoute;
          if (SetupFromRoute && OverrideCriteriaOnQueryParams is not null)
          {
              // The override's criteria replace any filters read from the query string.
              _initialFiltersFromQueryString = OverrideCriteriaOnQueryParams.Invoke().ToList();
              _filters.AddRange(_initialFiltersFromQueryString);
              _setupFromRoute = true;
          }
          else
          {
              _setupFromRoute = true;
              TableUrl = GetTableUrl();
          }
          InvokeAsync(StateHasChanged);
      });
  }

  /// <summary>
  /// True once at least one row is selected.
  /// </summary>
  public bool IsTableInSelectedMode => SelectedItemsWrapper.Value.Count > 0;

  private void OnTableSelectedItemsChanged(HashSet<TRowType> selectedItems) => SelectedItemsWrapper.Value = selectedItems;

  private List<string> GetBulkEditFieldsAsString() =>
      FieldsToUpdateOnBulkEdit?.Select(f => f switch { FieldBase field => field.Key, Field field => field.Key, _ => f.ToString()! }).ToList() ?? new();

  private async Task OnSearch(string text)
  {
      _searchValue = text;
      await _table.ReloadServerData();
  }

  private void OrderByCreate(MagicTableSortConfig sortConfig) => SortConfig = sortConfig;

  private string GetTableUrl() => NavigationManager.Uri;

  private Task ResetSelectedItemToBulkUpdate()
  {
      SelectedItemsWrapper.Value = new();
      return Task.CompletedTask;
  }

  /// <inheritdoc />
  protected override async Task OnAfterRenderAsync(bool firstRender)
  {
    // A pending scroll is honoured after a render, because the rows must exist in the DOM before
    // the script can find them.
    if (_scrollSelectedItem is not null)
    {
      await ScrollToRowById(_scrollSelectedItem.Value);
      _scrollSelectedItem = null;
    }
  }

  protected async Task ScrollTableRowToView(Guid rowId)
  {
    // Records the row and asks for a render; the scroll happens in OnAfterRenderAsync.
    _scrollSelectedItem = rowId;
    StateHasChanged();
  }
  
  private async Task ScrollToRowById(Guid id)
  {
    // The script name depends on selection mode, for example ScrollRowIntoViewMultiSelect when
    // CanSelectMultiple is true and ScrollRowIntoView otherwise.
    var jsCall = $"ScrollRowIntoView{(CanSelectMultiple ? "MultiSelect" : "")}";
    await JS.InvokeVoidAsync(jsCall, id.ToString());
  }

  #region Functions

      #region Methods to send pager and query information outwards to the url (For bookmarking, refreshing, etc)

      /// <summary>
      /// Indirect callback for PopulateAndSetCriteriaBuilder. This can be used to allow programatic updating of the pager
      /// from outside this component. This ResetSelectedItemToBulkUpdate
      /// </summary>
      /// <param name="filters"></param>
      /// <param name="goToPage"></param>
      /// <param name="tableSortConfig"></param>
      public async Task ReloadTableData(IEnumerable<CriteriaRowRequest>? filters = null, bool goToPage = false, MagicTableSortConfig? tableSortConfig = null)
      {
          // Replaces every filter; a null or empty list leaves the table unfiltered.
          _filters.Clear();
          var newFilters = filters?.ToList() ?? new();
          if (newFilters.Any()) 
              _filters.AddRange(newFilters);
          await ResetSelectedItemToBulkUpdate();
          // A new sort remakes the table, so its headers start from that sort.
          if (tableSortConfig is not null)
          {
              OrderByCreate(tableSortConfig);
              ResetTable();
          }

          // Renders the cleared selection and new filters before the reload, then renders again
          // once the server data is back.
          StateHasChanged();
          if (goToPage)
              _table.NavigateTo(PageNumber);
          await _table.ReloadServerData();
          StateHasChanged();
      }

      #endregion
      #region Filtering
      protected void OpenCriteriaFilter(string tableField)
      {
          // Fresh node first, so a column without a matching field never shows the previous
          // column's criteria.
          _criteriaBuilderConditionData = new();
          // The open filter is known by its column identifier, which ResetModel looks up.
          _elementKey = tableField;
          ResetModel(_criteriaFilterClear);
          _elementReference = new ElementReference(_elementKey);
          _criteriaFilterOpen = true;
      }
      
      private void ResetModel(bool forceReset = false)
      {
          var magicRow = VisibleMagicRowFields.FirstOrDefault(x => x.Identifier == _elementKey);
          
          if (magicRow is null) return;

          // Maps the CLR type name to a criteria kind; Boolean and any unlisted type fall back to
          // the string kind.
          _criteriaBuilderConditionsTypeName = magicRow.Field.PropertyType.Name switch
          {
              "DateOnly" => CriteriaItemType.CriteriaQueryTypeDate,
              "DateTime" => CriteriaItemType.CriteriaQueryTypeDateTime,
              "String" => CriteriaItemType.CriteriaQueryTypeString,
              "Double" => CriteriaItemType.CriteriaQueryTypeNumeric,
              "Int32" => CriteriaItemType.CriteriaQueryTypeNumeric,
              "Boolean" => CriteriaItemType.CriteriaQueryTypeString,
              _ => CriteriaItemType.CriteriaQueryTypeString,
          };
          // Limits the offered conditions to those of the chosen kind; the picked kind gets none.
          _criteriaBuilderConditionsForSelectedItem = _criteriaBuilderConditionsTypeName switch
          {
              CriteriaItemType.CriteriaQueryTypeDate => CriteriaConditionList.OfType<CriteriaConditionItemDate>().OfType<CriteriaConditionItem>().ToList(),
              CriteriaItemType.CriteriaQueryTypeDateTime => CriteriaConditionList.OfType<CriteriaConditionItemDateTime>().OfType<CriteriaConditionItem>().ToList(),
              CriteriaItemType.CriteriaQueryTypeString => CriteriaConditionList.OfType<CriteriaConditionItemString>().OfType<CriteriaConditionItem>().ToList(),
              CriteriaItemType.CriteriaQueryTypeNumeric => CriteriaConditionList.OfType<CriteriaConditionItemNumeric>().OfType<CriteriaConditionItem>().ToList(),
              CriteriaItemType.CriteriaQueryTypeBool => CriteriaConditionList.OfType<CriteriaConditionItemBoolean>().OfType<CriteriaConditionItem>().ToList(),
              CriteriaItemType.CriteriaQueryTypePicked => new(),
              _ => CriteriaConditionList.OfType<CriteriaConditionItem>().ToList()
          };
          
          var isFilterActive = _filters.Any(x => x.Identifier == magicRow.Identifier);
          
          // An existing filter for the column is rebuilt into a node tree so the builder reopens
          // with it; otherwise the builder starts from an empty string node.
          _criteriaBuilderConditionData = 
              isFilterActive
                  ? RecreateCriteriaExpressionNodeFromFilter(_filters.First(x => x.Identifier == magicRow.Identifier))
                  : new ExpressionFactory.CriteriaNodeString();
      }
      protected void CriteriaFilterClickAddFilter(string elementId, ZenlaNia.Core.CriteriaModule.Shared.ExpressionFactory.CriteriaNode filterData)
      {
          // Built before the lookup so the node tree is converted even when the column is not
          // found.
          var requestFilter = CreateTableRowRequestFromNodeCheckedToRequest(filterData);
        
          var filterLookup = VisibleMagicRowFields.FirstOrDefault(x => x.Identifier == elementId);
          // Any old filter for the column is removed first; the new one is added only when the
          // column exists and the criteria have data. Applying empty criteria therefore just
          // removes the filter.
          if (_filters.Any(x => x.Identifier == filterLookup?.Identifier))
            _filters.Remove(_filters.First(x => x.Identifier == filterLookup?.Identifier));
          // NodeHasData is true until CriteriaFilterClickClear is clicked, then it shows a single node 
          if (filterLookup is not null && NodeHasData(requestFilter.FilterCriteria))
            _filters.Add(requestFilter with {Identifier = filterLookup.Identifier, LogicalOperator = CriteriaLogicalOperator.And});
          // The reload is fire-and-forget; the popup closes without waiting for data.
          _criteriaFilterOpen = false;
          StateHasChanged();
          _ = _table.ReloadServerData();
      }
      
      /// <summary>
      /// Converts a Request Filter Tree back into a Node Filter Tree for rendering criteria builders that are in use. 
      /// </summary>
      /// <param name="rowRequest"></param>
      /// <returns></returns>
      private ExpressionFactory.CriteriaNode RecreateCriteriaExpressionNodeFromFilter(CriteriaRowRequest rowRequest)
      {
          // Unknown item types yield null, and that null is returned to the caller as is.
          return CreateNodeFromCriteria(rowRequest.FilterCriteria);

          // Recursive: children are rebuilt depth-first, and a child of unknown type is dropped
          // together with its own subtree.
          ExpressionFactory.CriteriaNode? CreateNodeFromCriteria(FilterCriteriaRequest request)
          {
              var criteriaNode = request.ItemType switch
              {
                  CriteriaItemType.CriteriaQueryTypeDate => RecreateNode<ExpressionFactory.CriteriaNodeDate,
                      CriteriaConditionItemDate>((CriteriaFilterCriteriaRequestDate)request),
                  CriteriaItemType.CriteriaQueryTypeDateTime => RecreateNode<ExpressionFactory.CriteriaNodeDateTime,
                      CriteriaConditionItemDateTime>((CriteriaFilterCriteriaRequestDateTime)request),
                  CriteriaItemType.CriteriaQueryTypeString => RecreateNode<ExpressionFactory.CriteriaNodeString,
                      CriteriaConditionItemString>((CriteriaFilterCriteriaRequestString)request),
                  CriteriaItemType.CriteriaQueryTypeNumeric => RecreateNode<ExpressionFactory.CriteriaNodeNumber,
                      CriteriaConditionItemNumeric>((CriteriaFilterCriteriaRequestNumeric)request),
                  CriteriaItemType.CriteriaQueryTypeBool => RecreateNode<ExpressionFactory.CriteriaNodeBoolean,
                      CriteriaConditionItemBoolean>((CriteriaFilterCriteriaRequestBool)request),
                  CriteriaItemType.CriteriaQueryTypePicked => new ExpressionFactory.CriteriaNodePicked(),
                  _ => (ExpressionFactory.CriteriaNode?)null
              };
              
              if (criteriaNode is null) return null;

              foreach (var childNode in request.ChildNodes)
              {
                  var newChildNode = CreateNodeFromCriteria(childNode);
                  if(newChildNode is not null)
                      criteriaNode.ChildNodes.Add(newChildNode);
              }

              return criteriaNode;
          }
          ExpressionFactory.CriteriaNode<TreeNodeType> RecreateNode<TreeNodeType, TConditionItem>(
              CriteriaFilterCriteriaRequestWithValue<TreeNodeType> request)
          {
              // Every rebuilt node is a constant node carrying the request's value.
              var treeNode = new ExpressionFactory.CriteriaNodeConstant<TreeNodeType>();
              treeNode.Value = request.Value;

              // Only Date, String and Numeric data types map across; any other type throws.
              treeNode.CriteriaDataType = request.DataType switch
              {
                  CriteriaConditionDataType.Date => CriteriaDataType.Date,
                  CriteriaConditionDataType.String => CriteriaDataType.String,
                  CriteriaConditionDataType.Numeric => CriteriaDataType.Number,
                  _ => throw new ArgumentOutOfRangeException()
              };

              treeNode.Name = ZenlaNia.Core.CriteriaModule.Shared.Distillery<TConditionItem>.Brew(request.Name);

              // Empty, and the NotGreaterThan and NotGreaterThanOrEqual comparators, have no case
              // here and throw.
              treeNode.CriteriaComparisonType = request.CriteriaComparisonType switch
              {
                  CriteriaComparator.Between => CriteriaComparisonType.Between,
                  CriteriaComparator.Equals => CriteriaComparisonType.Equals,
                  CriteriaComparator.GreaterThan => CriteriaComparisonType.GreaterThan,
                  CriteriaComparator.GreaterThanOrEqual => CriteriaComparisonType.GreaterThanOrEqual,
                  CriteriaComparator.LessThan => CriteriaComparisonType.LessThan,
                  CriteriaComparator.LessThanOrEqual => CriteriaComparisonType.LessThanOrEqual,
                  CriteriaComparator.Contains => CriteriaComparisonType.Contains,
                  CriteriaComparator.NotEmpty => CriteriaComparisonType.NotEmpty,
                  CriteriaComparator.StartsWith => CriteriaComparisonType.StartsWith,
                  CriteriaComparator.EndsWith => CriteriaComparisonType.EndsWith,
                  CriteriaComparator.NotEquals => CriteriaComparisonType.NotEquals,
                  CriteriaComparator.NotBetween => CriteriaComparisonType.NotBetween,
                  CriteriaComparator.NotLessThan => CriteriaComparisonType.NotLessThan,
                  CriteriaComparator.NotLessThanOrEqual => CriteriaComparisonType.NotLessThanOrEqual,
                  CriteriaComparator.NotContains => CriteriaComparisonType.NotContains,
                  CriteriaComparator.NotStartsWith => CriteriaComparisonType.NotStartsWith,
                  CriteriaComparator.NotEndsWith => CriteriaComparisonType.NotEndsWith,
                  _ => throw new ArgumentOutOfRangeException()
              };
              
              return treeNode;
          }
      }

      /// <summary>
      /// Converts a Node Filter Tree into a Request Filter Tree, the reverse of
      /// RecreateCriteriaExpressionNodeFromFilter. Nodes that hold no compared value are left out.
      /// </summary>
      private CriteriaRowRequest CreateTableRowRequestFromNodeCheckedToRequest(ExpressionFactory.CriteriaNode node)
      {
          return new CriteriaRowRequest("", CriteriaLogicalOperator.And, CreateRequestFromNode(node));

          FilterCriteriaRequest? CreateRequestFromNode(ExpressionFactory.CriteriaNode treeNode)
          {
              FilterCriteriaRequest? request = treeNode switch
              {
                  ExpressionFactory.CriteriaNodeConstant<ExpressionFactory.CriteriaNodeDate> date =>
                      CreateRequest<CriteriaFilterCriteriaRequestDate, ExpressionFactory.CriteriaNodeDate>(date),
                  ExpressionFactory.CriteriaNodeConstant<ExpressionFactory.CriteriaNodeDateTime> dateTime =>
                      CreateRequest<CriteriaFilterCriteriaRequestDateTime, ExpressionFactory.CriteriaNodeDateTime>(dateTime),
                  ExpressionFactory.CriteriaNodeConstant<ExpressionFactory.CriteriaNodeString> text =>
                      CreateRequest<CriteriaFilterCriteriaRequestString, ExpressionFactory.CriteriaNodeString>(text),
                  ExpressionFactory.CriteriaNodeConstant<ExpressionFactory.CriteriaNodeNumber> number =>
                      CreateRequest<CriteriaFilterCriteriaRequestNumeric, ExpressionFactory.CriteriaNodeNumber>(number),
                  ExpressionFactory.CriteriaNodeConstant<ExpressionFactory.CriteriaNodeBoolean> boolean =>
                      CreateRequest<CriteriaFilterCriteriaRequestBool, ExpressionFactory.CriteriaNodeBoolean>(boolean),
                  ExpressionFactory.CriteriaNodePicked => new FilterCriteriaRequest { ItemType = CriteriaItemType.CriteriaQueryTypePicked },
                  _ => null
              };

              if (request is null) return null;

              foreach (var childNode in treeNode.ChildNodes)
              {
                  var childRequest = CreateRequestFromNode(childNode);
                  if (childRequest is not null)
                      request.ChildNodes.Add(childRequest);
              }

              return request;
          }

          TRequest CreateRequest<TRequest, TreeNodeType>(ExpressionFactory.CriteriaNodeConstant<TreeNodeType> treeNode)
              where TRequest : CriteriaFilterCriteriaRequestWithValue<TreeNodeType>, new() => new()
          {
              Value = treeNode.Value,
              Name = (treeNode.Name as CriteriaConditionItem)?.Name ?? "",
              DataType = treeNode.CriteriaDataType switch
              {
                  CriteriaDataType.Date => CriteriaConditionDataType.Date,
                  CriteriaDataType.Number => CriteriaConditionDataType.Numeric,
                  _ => CriteriaConditionDataType.String
              },
              CriteriaComparisonType = Enum.Parse<CriteriaComparator>(treeNode.CriteriaComparisonType.ToString())
          };
      }

      /// <summary>
      /// True when the filter holds a criteria to send.
      /// </summary>
      private static bool NodeHasData(FilterCriteriaRequest? request) => request is not null;

      /// <summary>
      /// The flag is set even when no filter exists; it is then passed to ResetModel the next time
      /// a filter opens.
      /// </summary>
      protected void CriteriaFilterClickClear()
      {
          _criteriaFilterClear = true;
          var magicRow = VisibleMagicRowFields.FirstOrDefault(x => x.Identifier == _elementKey);
          // Only an active filter triggers removal, closing the popup and a reload; otherwise the
          // popup stays open.
          if (magicRow is not null && _filters.Any(x => x.Identifier == magicRow.Identifier))
          {
              _filters.Remove(_filters.First(x => x.Identifier == magicRow.Identifier));
              _criteriaFilterOpen = false;
              StateHasChanged();
              _ = _table.ReloadServerData();
          }
      }
      #endregion
  #endregion
}
