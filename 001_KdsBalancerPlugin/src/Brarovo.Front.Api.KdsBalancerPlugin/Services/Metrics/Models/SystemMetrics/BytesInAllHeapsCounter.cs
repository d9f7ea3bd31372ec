/*
 * Exposes this process's CLR "# Bytes in all Heaps" counter as a metric logged every 10 seconds.
 * The instance name from IInstanceNameProvider binds the counter to the current process.
 */
using System;
using System.Diagnostics;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Models.SystemMetrics
{
    /// <summary>
    /// Сумма всех размеров свалок по поколениям
    /// </summary>
    internal sealed class BytesInAllHeapsCounter : IPerformanceCounterMetric
    {
        private readonly PerformanceCounter _performanceCounter;

        public string Category => ".NET CLR Memory";

        public string Name => "# Bytes in all Heaps";

        public TimeSpan LogInterval => TimeSpan.FromSeconds(10);

        /// <summary>
        /// Every read queries the counter again; no value is cached.
        /// </summary>
        public float Value => _performanceCounter.NextValue();

        public BytesInAllHeapsCounter(IInstanceNameProvider instanceNameProvider)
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
