using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;

public interface ICloudService
{
    void UpdateConfiguration(KdsConfigResponse response);
}
