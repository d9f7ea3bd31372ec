/*
 * Event data that carries the plugin configuration which became current when an
 * IConfigurationManager raises ConfigurationChanged.
 */
using System;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;

public sealed class ConfigurationChangedEventArgs : EventArgs
{
    public PluginConfiguration Configuration { get; }

    public ConfigurationChangedEventArgs(PluginConfiguration configuration)
    {
        Configuration = configuration;
    }
}
