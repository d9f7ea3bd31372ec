/*
 * Exposes this process's CLR allocation rate as a metric logged every 5 seconds. The instance name
 * from IInstanceNameProvider binds the performance counter to the current process rather than to
 * some other process.
 */
using System;
using System.Diagnostics;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Models.SystemMetrics
{
    /// <summary>
    /// Рейт выделения памяти сборщиком мусора
    /// </summary>
    internal sealed class AllocatedBytesPerSecCounter : IPerformanceCounterMetric
    {
        private readonly PerformanceCounter _performanceCounter;

        public string Category => ".NET CLR Memory";

        public string Name => "Allocated Bytes/sec";

        public TimeSpan LogInterval => TimeSpan.FromSeconds(5);

        /// <summary>
        /// Each read calls NextValue, which computes a rate counter from the previous sample.
        /// Reading Value therefore moves the sampling window forward.
        /// </summary>
        public float Value => _performanceCounter.NextValue();

        public AllocatedBytesPerSecCounter(IInstanceNameProvider instanceNameProvider)
        {
            var instanceName = instanceNameProvider.GetInstanceName();
            // Both the Category and the Name properties are used as the counter's category and
            // counter names, so renaming either changes which counter is opened.
            _performanceCounter = new PerformanceCounter(Category, Name, instanceName);
        }

        public void Dispose()
        {
            _performanceCounter?.Dispose();
        }
    }
}
