using ZenlaNia.Core.CriteriaModule.Shared;

namespace ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder
{
    public partial class CriteriaInput
    {
    }
}
