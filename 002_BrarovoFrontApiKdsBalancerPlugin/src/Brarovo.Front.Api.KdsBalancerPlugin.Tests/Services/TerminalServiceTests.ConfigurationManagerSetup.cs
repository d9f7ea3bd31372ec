/*
 * Stubs the configuration manager so that every GetConfiguration call returns the given
 * configuration.
 */
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

public sealed partial class TerminalServiceTests
{
    private void SetupConfigurationManager(PluginConfiguration config)
    {
        _configurationManagerMock.Setup(m => m.GetConfiguration()).Returns(config);
    }
}
