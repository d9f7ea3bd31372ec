/*
 * Runs as a hosted background loop that wakes every 10 seconds, logs each metric whose own
 * LogInterval has elapsed, and then schedules its next run. Due times are kept in a per-metric
 * dictionary seeded with the construction time. Each value is written as a JSON-serialized
 * MetricLog. Metrics of a kind LogMetric does not handle are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

using Newtonsoft.Json;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics
{
    /// <summary>
    /// Записывает метрики в лог
    /// </summary>
    public sealed class MetricPublisher : BackgroundService
    {
        /// <summary>
        /// This tick limits how often a metric can be logged. A metric with a 5-second LogInterval
        /// logged at t=0 becomes due at t=5, but it is next checked at about t=10.
        /// </summary>
        private static readonly TimeSpan Interval = TimeSpan.FromSeconds(10);

        private readonly IReadOnlyList<IMetric> _allMetrics;
        private readonly Dictionary<IMetric, DateTime> _nextRunByMetric;
        private readonly IPluginLogger _logger;

        public MetricPublisher(IPluginLogger logger, IEnumerable<IMetric> metrics)
        {
            CheckThat.IsNotNull(logger, nameof(logger));
            _logger = logger;

            _allMetrics = metrics.ToList().AsReadOnly();
            // Every due time starts at construction, so the first pass of the loop logs all
            // metrics at once.
            _nextRunByMetric = _allMetrics.ToDictionary(metric => metric, _ => DateTime.UtcNow);
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    var currentTime = DateTime.UtcNow;
                    foreach (var metric in _allMetrics)
                    {
                        if (_nextRunByMetric[metric] <= currentTime)
                        {
                            LogMetric(metric);
                            // The next due time counts from this pass's timestamp, not from the
                            // old due time, so a late pass does not cause catch-up runs.
                            _nextRunByMetric[metric] = currentTime + metric.LogInterval;
                        }
                    }

                    // Cancellation during the delay throws OperationCanceledException. That
                    // exception is swallowed, and the while condition then ends the loop.
                    await Task.Delay(Interval, stoppingToken);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // Any other error is logged and the loop goes on to its next pass.
                    _logger.Error(ex, "Error while logging metric");
                }
            }
        }

        /// <summary>
        /// Matches interfaces in this order: counter, gauge, performance counter. A metric that
        /// implements more than one is read through the first match.
        /// </summary>
        public void LogMetric(IMetric metric)
        {
            object value;
            switch (metric)
            {
                case ICounterMetric counterMetric:
                    value = counterMetric.Value;
                    break;

                case IGaugeMetric gaugeMetric:
                    value = gaugeMetric.Value;
                    break;

                case IPerformanceCounterMetric performanceCounterMetric:
                    value = performanceCounterMetric.Value;
                    break;

                default:
                    // Any other metric kind produces no log line.
                    return;
            }

            // The round-trip "o" format gives an ISO 8601 timestamp with the UTC marker.
            var metricLog = new MetricLog(metric.Name, DateTime.UtcNow.ToString("o"), value);
            _logger.Information(JsonConvert.SerializeObject(metricLog));
        }
    }
}
