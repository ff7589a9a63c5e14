/*
 * Reads and writes a List<T> of IKindAware items. Each element is read by the converter the
 * options resolve for T, and each element is written with JsonSerializer as T.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ZenlaNia.Core.CommonModule.Api.Serialization;

namespace ZenlaNia.Core.Essentials.Client.Serialization;

public class KindAwareListJsonConverter<T> : JsonConverter<List<T>> where T : IKindAware
{
	private readonly JsonConverter<IKindAware> _valueConverter;

	public KindAwareListJsonConverter(JsonSerializerOptions options) =>
		_valueConverter = (options.GetConverter(typeof(T)) as JsonConverter<IKindAware>)!;

	public override List<T> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		var values = new List<T>();

		if (reader.TokenType != JsonTokenType.StartArray)
			throw new JsonException();

		while (reader.Read())
		{
			if (reader.TokenType == JsonTokenType.EndArray)
				return values;

			// Each element read ends on that element's closing brace, so the next Read reaches
			// either the next element or the array end.
			values.Add((T) _valueConverter.Read(ref reader, typeof(T), options)!);
		}

		throw new JsonException();
	}

	public override void Write(Utf8JsonWriter writer, List<T> value, JsonSerializerOptions options)
	{
		writer.WriteStartArray();

		foreach (var item in value)
			JsonSerializer.Serialize<T>(writer, item, options);

		writer.WriteEndArray();
	}
}
