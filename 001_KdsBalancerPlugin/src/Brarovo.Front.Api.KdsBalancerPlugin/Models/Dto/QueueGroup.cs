/*
 * Mutable queue group settings: identity, numeric code, priority, the order sources it accepts and
 * its queues.
 */
using System.Collections.Generic;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;

public sealed class QueueGroup
{
    public string Id { get; set; }

    public string Name { get; set; }

    public int Code { get; set; }

    public int Priority { get; set; }

    public List<string> Sources { get; set; }

    public List<Queue> Queues { get; set; }
}
