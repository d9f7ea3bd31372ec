/*
 * Indexes the injected metrics by Name once, at construction, and returns one by name cast to the
 * requested metric interface. A missing name and a metric of another kind both yield null, so
 * callers cannot tell these two cases apart.
 */
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics
{
    /// <summary>
    /// Получает метрику по имени
    /// </summary>
    public sealed class MetricProvider : IMetricProvider
    {
        private readonly IDictionary<string, IMetric> _metricByName;

        public MetricProvider(IEnumerable<IMetric> allMetrics)
        {
            // ToDictionary throws on a duplicate key, so two metrics with the same Name make
            // construction fail.
            _metricByName = allMetrics.ToDictionary(metric => metric.Name, metric => metric);
        }

        public ICounterMetric GetCounter(string counterName)
        {
            if (!_metricByName.TryGetValue(counterName, out var metric))
                return null;

            // 'as' gives null when the metric exists but is not a counter.
            return metric as ICounterMetric;
        }

        public IGaugeMetric GetGauge(string gaugeName)
        {
            if (!_metricByName.TryGetValue(gaugeName, out var metric))
                return null;

            return metric as IGaugeMetric;
        }

        public IManagedCounterMetric GetManagedCounter(string counterName)
        {
            if (!_metricByName.TryGetValue(counterName, out var metric))
                return null;

            return metric as IManagedCounterMetric;
        }
    }
}
