using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;

public sealed class CloudService : ICloudService
{
    public CloudService(IPluginLogger logger, IConfigurationManager configurationManager)
    {
        CheckThat.IsNotNull(logger, nameof(logger));
        CheckThat.IsNotNull(configurationManager, nameof(configurationManager));

        _logger = logger;
        _configurationManager = configurationManager;
    }


    public void UpdateConfiguration(KdsConfigResponse response)
    {
        _logger.Information("Configuration is received from the cloud service.");
        _configurationManager.UpdateConfigurationFromKds(response);
    }


    private readonly IPluginLogger _logger;
    private readonly IConfigurationManager _configurationManager;
}
