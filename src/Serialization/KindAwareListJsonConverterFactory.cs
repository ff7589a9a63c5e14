/*
 * Lets the serializer handle List<T> and IEnumerable<T> whose element type implements IKindAware
 * by building a KindAwareListJsonConverter<T> for the current options.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZenlaNia.Core.CommonModule.Api.Serialization;

namespace ZenlaNia.Core.Essentials.Client.Serialization;

public class KindAwareListJsonConverterFactory : JsonConverterFactory
{
	public override bool CanConvert(Type typeToConvert)
	{
		if (!typeToConvert.IsGenericType)
			return false;

		var td = typeToConvert.GetGenericTypeDefinition();
		if (td != typeof(List<>) && td != typeof(IEnumerable<>))
			return false;

		// For example, List<IShape> with IShape extending IKindAware passes this check, while
		// List<string> does not.
		var argType = typeToConvert.GetGenericArguments()[0];

		return typeof(IKindAware).IsAssignableFrom(argType);
	}

	public override JsonConverter? CreateConverter(Type typeToConvert, JsonSerializerOptions options)
	{
		var t = typeToConvert.GetGenericArguments()[0];
		// The list converter's only public constructor takes the options, which is why they are
		// passed as its single argument.
		return (JsonConverter) Activator.CreateInstance(
			typeof(KindAwareListJsonConverter<>).MakeGenericType(t), BindingFlags.Instance | BindingFlags.Public, binder: null,
			args: new object[] {options},
			culture: null)!;
	}
}
