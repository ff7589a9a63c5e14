// Stands in for the maker's backend: the criteria schema, experience group and auth endpoints that
// the library's API clients call, with data from the JSON files in Data/, and the example app's files.
using System.IdentityModel.Tokens.Jwt;
using System.Text.Json;
using Microsoft.IdentityModel.Tokens;
using Olympic.Modules.CriteriaBuilder.Schema;
using ZenlaNia.Core.CommonModule.Api.Responses;
using ZenlaNia.Core.ExperienceGroupsModule.Data;
using ZenlaNia.Core.UserAuthenticationModule.Shared.Models;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
var app = builder.Build();

var web = new JsonSerializerOptions(JsonSerializerDefaults.Web);
T Read<T>(string file, string property) =>
    JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file))).RootElement.GetProperty(property).Deserialize<T>(web)!;
var schemas = Read<Dictionary<string, CriteriaSchema>>("criteria-schemas.json", "schemas");
var experienceGroups = Read<List<ExperienceGroup>>("experience-groups.json", "groups");

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();

app.MapGet("/api/criteria/schemas/{name}", (string name) =>
    schemas.TryGetValue(name, out var schema) ? Results.Ok(schema) : Results.NotFound());

app.MapPost("/api/experience-groups/list", () => new PagedListResponse<ExperienceGroup> { Content = experienceGroups });

// The bearer token's signature is not checked; its lifetime is, as the client's Bootstrapper checks
// it (with the default clock skew). The user is named by the token's "name" claim.
app.MapGet("/api/auth", (HttpRequest request) =>
{
    var header = request.Headers.Authorization.ToString();
    try
    {
        new JwtSecurityTokenHandler().ValidateToken(header["bearer ".Length..], new TokenValidationParameters
        {
            ValidateIssuer = false,
            ValidateAudience = false,
            ValidateIssuerSigningKey = false,
            SignatureValidator = (token, _) => new JwtSecurityToken(token)
        }, out var validated);

        var jwt = (JwtSecurityToken)validated;
        return new AuthenticationResult { Succeeded = true, UserName = jwt.Claims.FirstOrDefault(c => c.Type == "name")?.Value ?? jwt.Subject };
    }
    catch (Exception e) when (e is ArgumentException or SecurityTokenException)
    {
        return new AuthenticationResult { Succeeded = false };
    }
});

app.MapFallbackToFile("index.html");

app.Run();
