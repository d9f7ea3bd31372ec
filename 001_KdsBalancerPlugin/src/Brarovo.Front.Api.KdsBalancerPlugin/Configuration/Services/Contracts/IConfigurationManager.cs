using System;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;

public interface IConfigurationManager
{
    event EventHandler<ConfigurationChangedEventArgs> ConfigurationChanged;

    PluginConfiguration GetConfiguration();

    void Update(PluginConfiguration configuration);
}
