/*
 * Metric that holds a double value callers set directly.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

public interface IGaugeMetric : IMetric
{
    double Value { get; }

    void SetValue(double value);
}
