using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZenlaNia.Core.Essentials.Client.Serialization;

/// <summary>
///     A custom converter overriding the default behavior of class JsonSerializer
///     when deserializing object data type fields.
/// </summary>
public class ObjectToInferredTypesConverter : JsonConverter<object?>
{
	/// <summary>
	/// Gives object-typed values plain CLR values instead of JsonElement wherever a token allows
	/// it.
	/// </summary>
	public override object? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		object? result;
		switch (reader.TokenType)
		{
			case JsonTokenType.True:
				result = true;
				break;
			case JsonTokenType.False:
				result = false;
				break;
			case JsonTokenType.Number:
				// Whole numbers fitting Int64 become long. Fractions, exponents and values out of
				// that range become double, e.g. 3 gives 3L and 3.5 gives 3.5d.
				if (reader.TryGetInt64(out var l))
					result = l;
				else
					result = reader.GetDouble();

				break;
			case JsonTokenType.String:
				// Any string the reader parses as a date becomes a DateTime rather than a string.
				if (reader.TryGetDateTime(out var datetime))
					result = datetime;
				else
					result = reader.GetString();

				break;
			default:
				// Objects, arrays and null become a JsonElement. Clone lets it outlive the
				// document it came from, which is disposed here.
				using (var document = JsonDocument.ParseValue(ref reader))
					result = document.RootElement.Clone();
				break;
		}
		return result;
	}
	public override void Write(Utf8JsonWriter writer, object? objectToWrite, JsonSerializerOptions options)
	{
		// Uses the runtime type so derived members are written. A null value throws here.
		JsonSerializer.Serialize(writer, objectToWrite, objectToWrite!.GetType(), options);
	}
}
