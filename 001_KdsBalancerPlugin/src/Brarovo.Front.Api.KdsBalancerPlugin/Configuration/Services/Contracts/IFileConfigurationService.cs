/*
 * Contract for loading and saving the plugin configuration in a local file.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;

public interface IFileConfigurationService
{
    bool TryInitConfigurationFile();

    PluginConfiguration GetConfigurationFromFile();

    void UpdateConfigurationFile(PluginConfiguration configuration);
}
