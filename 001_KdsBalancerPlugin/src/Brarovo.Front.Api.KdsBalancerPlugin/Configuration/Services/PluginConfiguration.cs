/*
 * Holds the plugin configuration as three lists: queue types, queue groups and terminals.
 * Instances come from CreateFrom or from JSON deserialization, which reaches the private
 * constructor through serializer settings. CreateFrom copies each list into a new one, so it never
 * returns null lists.
 */
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;

public sealed class PluginConfiguration
{
    public List<QueueType> QueueTypes { get; set; }

    public List<QueueGroup> QueueGroups { get; set; }

    public List<Terminal> Terminals { get; set; }

    private PluginConfiguration()
    {
    }

    /// <summary>
    /// A null response, null Data or a null list each yield an empty list. A reply with two
    /// terminals and no queue types gives Terminals with two entries and an empty QueueTypes. The
    /// copies are shallow: the element objects are shared with the response.
    /// </summary>
    public static PluginConfiguration CreateFrom(KdsConfigResponse response)
    {
        var data = response?.Data;

        return new PluginConfiguration
        {
            QueueTypes = new List<QueueType>(data?.QueueTypes ?? new List<QueueType>()),
            QueueGroups = new List<QueueGroup>(data?.QueueGroups ?? new List<QueueGroup>()),
            Terminals = new List<Terminal>(data?.Terminals ?? new List<Terminal>())
        };
    }
}
