// Stands in for the maker's Olympic.Modules.CriteriaBuilder package, which no registry serves.
namespace Olympic.Modules.CriteriaBuilder.Schema;

/// <summary>
/// The attributes a criteria expression may test.
/// </summary>
public class CriteriaSchema
{
    public List<AttributeSchema> AvailableAttributes { get; set; } = new();
}

public class AttributeSchema
{
    public string Name { get; set; } = "";
    public string? DisplayName { get; set; }
    public string? GroupingKey { get; set; }
    public string? InputType { get; set; }
    public List<string> Operations { get; set; } = new();
    public List<string>? Values { get; set; }
    public List<ParameterSchema>? Parameters { get; set; }
}

public class ParameterSchema
{
    public string Name { get; set; } = "";
    public string? InputType { get; set; }
    public List<string>? Values { get; set; }
}
