/*
 * Returns counter, gauge and managed counter metrics by name.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

public interface IMetricProvider
{
    ICounterMetric GetCounter(string counterName);

    IGaugeMetric GetGauge(string gaugeName);

    IManagedCounterMetric GetManagedCounter(string counterName);
}
