/*
 * Offer is the item the example edits. OfferStore keeps three seeded offers in a list and answers
 * search, get, create, update and delete with completed tasks. ExampleModule registers the store
 * as a singleton, so every page shares that one list for the app's lifetime. Search filters on
 * Name, sorts by reflection on the property named in SortBy, then pages.
 */
using System.ComponentModel.DataAnnotations;
using Olympic.Modules.CriteriaBuilder;
using ZenlaNia.Core.CriteriaModule.Shared;
using ZenlaNia.Core.SchedulablePattern;
using ZenlaNia.Core.SearchReaderPattern;

namespace ZenlaNia.Core.Essentials.Client.Example;

/// <summary>
/// One property for each MudBlazor field editor.
/// </summary>
public class Offer : ISchedulable
{
    public int Id { get; set; }
    [Required]
    public string Name { get; set; } = "";
    public string Notes { get; set; } = "";
    public int Quantity { get; set; }
    public decimal Price { get; set; }
    public DateTime Starts { get; set; } = DateTime.Today;
    public DayOfWeek Day { get; set; }
    public bool Active { get; set; }
    public TimeSpan Duration { get; set; }
    /// <summary>
    /// Validation rejects any Tier other than the three listed values.
    /// </summary>
    [UIHint("SelectContentFormat"), AllowedValues("Bronze", "Silver", "Gold")]
    public string Tier { get; set; } = "Bronze";
    [UIHint("MarkdownContentFormat")]
    public string Summary { get; set; } = "";
    [UIHint("HtmlContentFormat")]
    public string Body { get; set; } = "";
    /// <summary>
    /// Audience is edited against the criteria schema named "offers" and stays null until one is
    /// built.
    /// </summary>
    [CriteriaSchemaContext("offers")]
    public ICriteriaExpression? Audience { get; set; }
    public IList<string> ExperienceGroupIds { get; set; } = new List<string>();
}

/// <summary>
/// The offers the example edits, kept in memory.
/// </summary>
public class OfferStore
{
    /// <summary>
    /// The seeded Ids are 1 to 3, so the first Create gives Id 4.
    /// </summary>
    private readonly List<Offer> _offers = new()
    {
        new() { Id = 1, Name = "Spring Sale", Quantity = 40, Price = 9.5m, Tier = "Silver", Active = true, Duration = TimeSpan.FromDays(7), Notes = "Runs in every store." },
        new() { Id = 2, Name = "Summer Bundle", Quantity = 12, Price = 24m, Tier = "Gold", Day = DayOfWeek.Saturday, Summary = "**Two** for one" },
        new() { Id = 3, Name = "Winter Clearance", Quantity = 100, Price = 3.75m, Body = "<p>Everything must go</p>" }
    };

    public Task<SearchResult<Offer>> Search(SearchReaderRequest request)
    {
        // SortBy such as "Price DESC" splits into ["Price", "DESC"]. "Price" alone is both first
        // and last part, so it sorts ascending. An empty SortBy names no property and leaves the
        // rows unsorted.
        var sort = request.SortBy.Trim().Split(' ');
        var property = typeof(Offer).GetProperty(sort[0]);
        // The match ignores case, and an empty pattern matches every offer.
        var rows = _offers.Where(o => o.Name.Contains(request.SearchPattern, StringComparison.OrdinalIgnoreCase));
        if (property is not null)
            rows = sort[^1] == "DESC" ? rows.OrderByDescending(property.GetValue) : rows.OrderBy(property.GetValue);
        var found = rows.ToList();
        // TotalElements counts matches before paging. For example, 3 matches with Skip 2 and Take
        // 2 give one row and a total of 3.
        return Task.FromResult(new SearchResult<Offer> { Content = found.Skip(request.Skip).Take(request.Take).ToList(), TotalElements = found.Count });
    }

    /// <summary>
    /// Single throws InvalidOperationException when no offer has the id.
    /// </summary>
    public Task<Offer> Get(int id) => Task.FromResult(_offers.Single(o => o.Id == id));

    public Task<Offer> Create(Offer offer)
    {
        // The new Id is one above the largest. Max throws when the list is empty.
        offer.Id = _offers.Max(o => o.Id) + 1;
        _offers.Add(offer);
        return Task.FromResult(offer);
    }

    /// <summary>
    /// Nothing is stored here; edits last only because Get hands out the stored instance itself.
    /// </summary>
    public Task<Offer> Update(Offer offer) => Task.FromResult(offer);

    public Task Delete(List<Offer> offers)
    {
        // Offer does not override Equals, so only the very instances held in the list are removed;
        // copies with the same Id stay.
        _offers.RemoveAll(offers.Contains);
        return Task.CompletedTask;
    }
}
