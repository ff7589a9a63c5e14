/*
 * Converts IKindAware objects to and from JSON using a "kind" property to pick the concrete type.
 * Kinds are mapped to types from the sample instances given to the constructor. Reading creates
 * the resolved type and fills its writable properties by reflection, skipping unknown or read-only
 * names. Writing puts the kind first and then every other property. Property maps are cached per
 * type in a concurrent dictionary, so one converter instance can serve every IKindAware type.
 */
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZenlaNia.Core.CommonModule.Api.Serialization;

namespace ZenlaNia.Core.Essentials.Client.Serialization;

public class KindAwareJsonConverter : JsonConverter<IKindAware>
{
	private readonly ILookup<string, Type>                                _itemTypeLookup;
	private readonly ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>> _propertyInfo;

	public KindAwareJsonConverter(IEnumerable<IKindAware> kindAwareItems)
	{
		// Kinds are matched ignoring case, whatever the current culture. Several types may share one
		// kind; ResolveKind picks among them by target type.
		_itemTypeLookup = kindAwareItems.ToLookup(k => k.Kind,
		                                          e => e.GetType(),
		                                          StringComparer.OrdinalIgnoreCase);

		_propertyInfo = new ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>>();
	}

	/// <summary>
	/// Interfaces and derived types pass this check too, so the converter also handles properties
	/// declared as an IKindAware subtype.
	/// </summary>
	public override bool CanConvert(Type typeToConvert) => typeof(IKindAware).IsAssignableFrom(typeToConvert);

	public override IKindAware? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		if (reader.TokenType != JsonTokenType.StartObject)
			throw new JsonException();

		IKindAware? item     = null;
		Dictionary<string, PropertyInfo>? propertyInfo = null;

		while (reader.Read())
		{
			if (reader.TokenType == JsonTokenType.EndObject)
				return item;

			if (reader.TokenType != JsonTokenType.PropertyName)
				throw new JsonException();

			var propertyName = reader.GetString();

			var isKind = string.Equals(propertyName, "kind", StringComparison.OrdinalIgnoreCase);

			// The kind must come first because nothing exists to fill until it is read, so
			// {"name":"x","kind":"a"} throws on name.
			if (item == null && !isKind)
				throw new JsonException("Expecting property: kind as the first property");

			// This moves the reader from the property name onto its value.
			reader.Read();
			if (isKind)
			{
				var kind = reader.GetString();
				var type = ResolveKind(kind!, typeToConvert);

				// The resolved type needs a public parameterless constructor for Activator to
				// create it.
				item         = Activator.CreateInstance(type) as IKindAware;
				propertyInfo = GetPropertyInfo(type);
			}
			else
			{
				var isHandled = false;
				// Names match ignoring case, so "title" in JSON fills a Title property.
				if (propertyInfo!.TryGetValue(propertyName!, out var property))
				{
					if (property.CanWrite)
					{
						var value = JsonSerializer.Deserialize(ref reader, property.PropertyType, options);
						isHandled = true;
						property.SetValue(item, value);
					}
				}

				if (!isHandled)
				{
					// Unknown names and read-only properties have their value skipped so that
					// reading resumes at the next property.
					Discard(ref reader);
				}
			}
		}

		throw new JsonException();
	}

	private void Discard(ref Utf8JsonReader reader)
	{
		var depth = 0;

		// A scalar value is a single token the reader already sits on, so nothing needs skipping.
		if (reader.TokenType != JsonTokenType.StartObject && reader.TokenType != JsonTokenType.StartArray)
			return;

		depth++;
		while (reader.Read())
		{
			if (reader.TokenType == JsonTokenType.StartObject || reader.TokenType == JsonTokenType.StartArray)
				depth++;

			if (reader.TokenType == JsonTokenType.EndObject || reader.TokenType == JsonTokenType.EndArray)
				depth--;

			// For {"a":[1,2]} the depth goes 1, 2, 1 and then 0 at the closing brace, leaving the
			// reader there so the caller's next Read reaches the following property.
			if (depth <= 0)
				break;
		}
	}

	/// <summary>
	/// Each type is reflected once; names are keyed ignoring case, so two properties differing only
	/// in case make ToDictionary throw.
	/// </summary>
	private Dictionary<string, PropertyInfo> GetPropertyInfo(Type type) =>
		_propertyInfo.GetOrAdd(type,
		                       t => t.GetProperties().ToDictionary(k => k.Name, StringComparer.OrdinalIgnoreCase));

	private Type ResolveKind(string kind, Type targetType)
	{
		// When several registered types share a kind, the first one assignable to the target wins;
		// for example, kind "text" registered for a type of IA and a type of IB resolves to the IB
		// type when the target is IB.
		var found = _itemTypeLookup[kind].Where(p => targetType.IsAssignableFrom(p)).FirstOrDefault();
		if (found != null)
			return found;

		throw new Exception($"Unrecognised kind: {kind} matching: {targetType}");
	}

	public override void Write(Utf8JsonWriter writer, IKindAware value, JsonSerializerOptions options)
	{
		writer.WriteStartObject();

		var kindPropertyName = "Kind";
		// The naming policy also renames the kind, such as "kind" under camelCase; reading matches
		// it ignoring case, so both forms round-trip.
		var propName = options.PropertyNamingPolicy?.ConvertName(kindPropertyName) ?? kindPropertyName;
		writer.WriteString(propName, value.Kind);

		// The exact comparison with "Kind" keeps a Kind property from being written a second time.
		foreach (var p in GetPropertyInfo(value.GetType()).Where(p => p.Key != kindPropertyName))
		{
			var name = options.PropertyNamingPolicy?.ConvertName(p.Key) ?? p.Key;
			writer.WritePropertyName(name);
			var propValue = p.Value.GetValue(value);
			// Using the declared property type means a property typed as an IKindAware interface
			// is written again through this converter.
			JsonSerializer.Serialize(writer, propValue, p.Value.PropertyType, options);
		}

		writer.WriteEndObject();
	}
}
