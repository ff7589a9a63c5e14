// Stands in for the maker's ZenlaNia.Core.SearchReaderPattern package, which no registry serves.
namespace ZenlaNia.Core.SearchReaderPattern;

/// <summary>
/// One page of a search: the text to match, the sort ("Name DESC") and the rows to skip and take.
/// </summary>
public class SearchReaderRequest
{
    public string SearchPattern { get; set; } = "";
    public string SortBy { get; set; } = "";
    public int Skip { get; set; }
    public int Take { get; set; }
}

public class SearchResult<T>
{
    public List<T> Content { get; set; } = new();
    public long TotalElements { get; set; }
}
