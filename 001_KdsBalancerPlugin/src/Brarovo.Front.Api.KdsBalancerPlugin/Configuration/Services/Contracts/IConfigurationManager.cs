/*
 * Contract for the component that holds the current plugin configuration, replaces it from local
 * updates or from configuration replies, and raises ConfigurationChanged with the configuration
 * that became current.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;

public interface IConfigurationManager
{
    event EventHandler<ConfigurationChangedEventArgs> ConfigurationChanged;

    PluginConfiguration GetConfiguration();

    void Update(PluginConfiguration configuration);

    void InitializeConfiguration(CancellationToken cancellationToken);

    void UpdateConfigurationFromKds(KdsConfigResponse response);

    Task RegisterConfigurationFetchFromBraratroWebAsync(TimeSpan period);
}
