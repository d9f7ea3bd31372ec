/*
 * Exposes load figures as a dictionary keyed by integer code.
 */
using System.Collections.Generic;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.QueueLoadResult;

public interface IQueueLoadResult
{
    Dictionary<int, int> QueueLoadByCode { get; }
}
