// Stands in for the maker's Olympic.Modules.CriteriaBuilder package, which no registry serves.
namespace Olympic.Modules.CriteriaBuilder;

/// <summary>
/// Names the criteria schema that a criteria expression property is edited against.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class CriteriaSchemaContextAttribute : Attribute
{
    public CriteriaSchemaContextAttribute(string schemaName)
    {
        SchemaName = schemaName;
    }

    public string SchemaName { get; }
}
