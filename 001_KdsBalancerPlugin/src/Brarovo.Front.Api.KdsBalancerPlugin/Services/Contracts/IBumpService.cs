using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Bump;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IBumpService
{
    void ProcessRequest(BumpRequest request);
}
