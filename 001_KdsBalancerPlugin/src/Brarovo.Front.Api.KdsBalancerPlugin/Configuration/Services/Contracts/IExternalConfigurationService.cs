/*
 * Contract for fetching configuration remotely, either as a ready PluginConfiguration or as the
 * raw configuration reply read through a cloud service client.
 */
using System.Threading;
using System.Threading.Tasks;
using Brarovo.Front.Api.CloudApi.Client;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;

public interface IExternalConfigurationService
{
    PluginConfiguration GetConfigurationFromBraratroWeb(CancellationToken cancellationToken);

    Task<KdsConfigResponse> GetKdsConfigAsync(ICloudServiceClient client, CancellationToken cancellationToken);
}
