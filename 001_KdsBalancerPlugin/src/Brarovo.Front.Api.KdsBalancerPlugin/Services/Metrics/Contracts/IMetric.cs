/*
 * Base metric contract: a name and an interval for logging.
 */
using System;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

public interface IMetric
{
    string Name { get; }

    TimeSpan LogInterval { get; }
}
