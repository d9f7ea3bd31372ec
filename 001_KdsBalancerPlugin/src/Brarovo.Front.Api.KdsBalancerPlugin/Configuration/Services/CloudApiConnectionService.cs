/*
 * Tracks the cloud API connection state by subscribing, at construction, to the external
 * notification named by SubscriptionName. Each notification replaces State with the parsed value.
 * Until the first notification arrives, State holds its default, Unknown. Disposing the service
 * ends the subscription, so State no longer changes after that.
 */
using System;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;

public sealed class CloudApiConnectionService : ICloudApiConnectionService
{
    public CloudApiConnectionService(IPluginContextService pluginContextService, IPluginLogger logger)
    {
        CheckThat.IsNotNull(pluginContextService, nameof(pluginContextService));
        CheckThat.IsNotNull(logger, nameof(logger));

        _logger = logger;
        _subscription = pluginContextService.SubscribeToExternalNotification(SubscriptionName, OnStatusChanged);
    }


    public CloudApiConnectionState State { get; private set; }


    public void Dispose() => _subscription.Dispose();


    private void OnStatusChanged(string status)
    {
        // Parsing ignores case, so "alive" and "ALIVE" both give Alive, and a numeric string such
        // as "1" also parses to Alive. Text that parses to no member, for example "offline", gives
        // Unknown.
        State = Enum.TryParse(status, true, out CloudApiConnectionState state) ? state : CloudApiConnectionState.Unknown;
        _logger.Information($"Cloud API connection status: [{status}].");
    }


    private const string SubscriptionName = "CloudApiConnectionStatus";

    private readonly IPluginLogger _logger;
    private readonly IDisposable _subscription;
}
