// Stands in for the maker's ZenlaNia.Core.Shared package, which no registry serves.
using Olympic.Modules.CriteriaBuilder.Schema;

namespace ZenlaNia.Core.Shared.Criteria;

/// <summary>
/// A criteria schema with its attributes grouped by grouping key.
/// </summary>
public record GroupedSchema(CriteriaSchema Schema, Dictionary<string, IList<AttributeSchema>> GroupedAttributes);

public interface ICriteriaApi
{
    Task<CriteriaSchema> GetSchema(string schemaName);
}

/// <summary>
/// Gets a criteria schema by name from the backend.
/// </summary>
public class CriteriaApiClient : ICriteriaApi
{
    private readonly IHttpClientCaller _httpClientCaller;

    public CriteriaApiClient(IHttpClientCaller httpClientCaller)
    {
        _httpClientCaller = httpClientCaller;
    }

    public Task<CriteriaSchema> GetSchema(string schemaName) =>
        _httpClientCaller.SendAsync<CriteriaSchema>(HttpMethod.Get, $"api/criteria/schemas/{Uri.EscapeDataString(schemaName)}");
}
