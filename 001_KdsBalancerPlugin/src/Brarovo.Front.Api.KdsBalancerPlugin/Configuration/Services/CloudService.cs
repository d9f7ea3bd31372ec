/*
 * Checks on construction that a logger and a configuration manager are supplied. It keeps neither
 * of them and has no other members.
 */
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;

public sealed class CloudService
{
    public CloudService(IPluginLogger logger, IConfigurationManager configurationManager)
    {
        CheckThat.IsNotNull(logger, nameof(logger));
        CheckThat.IsNotNull(configurationManager, nameof(configurationManager));
    }
}
