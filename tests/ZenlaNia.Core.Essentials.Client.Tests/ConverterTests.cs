/*
 * Exercises the JSON options the client registers. Interface lists whose items carry a kind are
 * written with the kind first and read back into the matching implementation. Values typed as
 * object are read as inferred CLR types, and criteria expressions are read as
 * CriteriaExpressionView. The options come from the test host's container, where Circle and Square
 * are registered as IKindAware so the reader can match a kind to a type.
 */
using System.Globalization;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZenlaNia.Core.CommonModule.Api.Serialization;
using ZenlaNia.Core.CriteriaModule.Shared;
using ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder;

namespace ZenlaNia.Core.Essentials.Client.Tests;

public class ConverterTests
{
    public interface IShape : IKindAware
    {
    }

    /// <summary>
    /// Kind is read-only, yet the written JSON carries it, and it is the value the reader matches
    /// against.
    /// </summary>
    public class Circle : IShape
    {
        public string Kind => "circle";
        public double Radius { get; set; }
    }

    public class Square : IShape
    {
        public string Kind => "square";
        public double Side { get; set; }
    }

    public class Drawing
    {
        public List<IShape> Shapes { get; set; } = new();
        public ICriteriaExpression? Filter { get; set; }
        public Dictionary<string, object?> Extra { get; set; } = new();
    }

    private readonly JsonSerializerOptions _options = TestHost.Services(new RecordingHandler(_ => new()), new TokenState(), services => services
            .AddSingleton<IKindAware, Circle>()
            .AddSingleton<IKindAware, Square>())
        .GetRequiredService<JsonSerializerOptions>();

    [Fact]
    public void Kind_aware_lists_round_trip_with_the_kind_first()
    {
        var json = JsonSerializer.Serialize(new Drawing { Shapes = { new Circle { Radius = 2 }, new Square { Side = 3 } } }, _options);
        Assert.StartsWith("{\"shapes\":[{\"kind\":\"circle\",\"radius\":2},{\"kind\":\"square\",\"side\":3}]", json);

        // Renaming the square's key to KIND and its value to Square checks that both the property
        // name and the kind are matched ignoring case.
        var drawing = JsonSerializer.Deserialize<Drawing>(json.Replace("\"kind\":\"square\"", "\"KIND\":\"Square\""), _options)!;

        Assert.Equal(2, Assert.IsType<Circle>(drawing.Shapes[0]).Radius);
        Assert.Equal(3, Assert.IsType<Square>(drawing.Shapes[1]).Side);
    }

    [Fact]
    public void Kind_aware_reading_ignores_case_under_a_turkish_culture()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
        try
        {
            var drawing = JsonSerializer.Deserialize<Drawing>("{\"shapes\":[{\"KIND\":\"CIRCLE\",\"RADIUS\":2}]}", _options)!;

            Assert.Equal(2, Assert.IsType<Circle>(Assert.Single(drawing.Shapes)).Radius);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    /// <summary>
    /// A kind that follows another property, or that names no registered type, fails with a message
    /// that starts with the given text.
    /// </summary>
    [Theory]
    [InlineData("{\"shapes\":[{\"radius\":2,\"kind\":\"circle\"}]}", "Expecting property: kind as the first property")]
    [InlineData("{\"shapes\":[{\"kind\":\"triangle\"}]}", "Unrecognised kind: triangle")]
    public void Kind_aware_reading_rejects_a_late_or_unknown_kind(string json, string message)
    {
        var error = Assert.ThrowsAny<Exception>(() => JsonSerializer.Deserialize<Drawing>(json, _options));

        Assert.StartsWith(message, error.Message);
    }

    [Fact]
    public void Object_values_are_read_as_inferred_types()
    {
        var drawing = JsonSerializer.Deserialize<Drawing>("{\"extra\":{\"a\":3,\"b\":3.5,\"c\":\"2024-05-03T14:30:00\",\"d\":\"text\",\"e\":true,\"f\":[1]}}", _options)!;

        // Whole numbers come back as long and decimals as double. An ISO date string comes back as
        // DateTime and other strings as string, while an array stays a JsonElement.
        Assert.Equal(3L, drawing.Extra["a"]);
        Assert.Equal(3.5d, drawing.Extra["b"]);
        Assert.Equal(new DateTime(2024, 5, 3, 14, 30, 0), drawing.Extra["c"]);
        Assert.Equal("text", drawing.Extra["d"]);
        Assert.Equal(true, drawing.Extra["e"]);
        Assert.Equal(JsonValueKind.Array, Assert.IsType<JsonElement>(drawing.Extra["f"]).ValueKind);
    }

    [Fact]
    public void Criteria_expressions_are_read_as_views_and_written_back()
    {
        var json = "{\"filter\":{\"operator\":\"or\",\"operands\":[{\"operator\":\"equals\",\"attributeName\":\"Price\",\"value\":5,\"parameterValues\":[\"EUR\"]}]}}";

        var filter = Assert.IsType<CriteriaExpressionView>(JsonSerializer.Deserialize<Drawing>(json, _options)!.Filter);

        Assert.Equal("or", filter.Operator);
        var leaf = Assert.Single(filter.Operands!);
        // The leaf's 5 is read as long, the same inference as for object values.
        Assert.Equal(("equals", "Price", 5L, "EUR"), (leaf.Operator, leaf.AttributeName, leaf.Value, leaf.ParameterValues![0]));
        var written = JsonSerializer.Serialize(new Drawing { Filter = filter }, _options);
        Assert.Contains("\"filter\":{\"operator\":\"or\",\"operands\":[{\"operator\":\"equals\"", written);
    }
}
