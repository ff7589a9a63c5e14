// Stands in for the maker's ZenlaNia.Core.ExperienceGroupsModule package, which no registry serves.
using ZenlaNia.Core.CommonModule.Api.Requests;
using ZenlaNia.Core.CommonModule.Api.Responses;
using ZenlaNia.Core.ExperienceGroupsModule.Data;
using ZenlaNia.Core.Shared;

namespace ZenlaNia.Core.ExperienceGroupsModule.Data
{
    public class ExperienceGroup
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
    }
}

namespace ZenlaNia.Core.ExperienceGroupsModule.Shared
{
    public interface IExperienceGroupsManagementApi
    {
        Task<PagedListResponse<ExperienceGroup>> List(PagedListRequest request);
    }

    /// <summary>
    /// Lists the experience groups the backend holds.
    /// </summary>
    public class ExperienceGroupsManagementApiClient : IExperienceGroupsManagementApi
    {
        private readonly IHttpClientCaller _httpClientCaller;

        public ExperienceGroupsManagementApiClient(IHttpClientCaller httpClientCaller)
        {
            _httpClientCaller = httpClientCaller;
        }

        public Task<PagedListResponse<ExperienceGroup>> List(PagedListRequest request) =>
            _httpClientCaller.SendAsync<PagedListRequest, PagedListResponse<ExperienceGroup>>(HttpMethod.Post, "api/experience-groups/list", request);
    }
}
