/*
 * Deserializes any ICriteriaExpression JSON as a CriteriaExpressionView and serializes an
 * expression as its runtime type. Each direction copies the caller's options and removes this
 * converter from the copy, so the inner serializer call uses its default handling instead of
 * coming back here.
 */
using Olympic.Modules.CriteriaBuilder;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZenlaNia.Core.CriteriaModule.Shared;
using ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder;
using ZenlaNia.Core.Shared.Serialization;

namespace ZenlaNia.Core.Essentials.Client.Serialization;

public class ClientCriteriaExpressionJsonConverter : JsonConverter<ICriteriaExpression>
{
    public override ICriteriaExpression? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var opts = new JsonSerializerOptions(options);

        opts.Converters.Remove(this);

        // Read returns a CriteriaExpressionView whatever concrete type Write wrote out.
        return JsonSerializer.Deserialize<CriteriaExpressionView>(ref reader, opts)!;
    }

    public override void Write(Utf8JsonWriter writer, ICriteriaExpression value, JsonSerializerOptions options)
    {
        // Writes the value's own type with the options passed in, less this converter, as Read
        // reads it.
        var opts = new JsonSerializerOptions(options);
        opts.Converters.Remove(this);

        JsonSerializer.Serialize(writer, value, value.GetType(), opts);
    }
}
