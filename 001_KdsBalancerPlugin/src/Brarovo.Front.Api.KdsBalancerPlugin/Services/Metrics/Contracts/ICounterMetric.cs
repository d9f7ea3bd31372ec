/*
 * Metric that exposes a read-only count as a long.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

public interface ICounterMetric : IMetric
{
    long Value { get; }
}
