/*
 * Gauge that keeps only the latest value. Volatile reads and writes make a value set on one thread
 * visible to readers on other threads. Name and LogInterval are fixed at construction.
 */
using System;
using System.Threading;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Models.BusinessMetrics;

/// <summary>
/// Метрика, хранящая последнее установленное значение
/// </summary>
public sealed class GaugeMetric : IGaugeMetric
{
    /// <summary>
    /// Reads 0 until SetValue is first called.
    /// </summary>
    private double _value;

    public string Name { get; }

    public TimeSpan LogInterval { get; }

    public double Value => Volatile.Read(ref _value);

    public GaugeMetric(string name, TimeSpan logInterval)
    {
        Name = name;
        LogInterval = logInterval;
    }

    public void SetValue(double value) => Volatile.Write(ref _value, value);
}
