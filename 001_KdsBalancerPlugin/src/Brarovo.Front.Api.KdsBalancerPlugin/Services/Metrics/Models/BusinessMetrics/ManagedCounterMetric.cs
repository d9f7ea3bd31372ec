/*
 * Counter moved by one in either direction. Interlocked keeps concurrent updates from being lost
 * and reads the 64-bit value whole, even in a 32-bit process.
 */
using System;
using System.Threading;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Models.BusinessMetrics;

/// <summary>
/// Счётчик, значение которого увеличивается и уменьшается вызывающим кодом
/// </summary>
public sealed class ManagedCounterMetric : IManagedCounterMetric
{
    /// <summary>
    /// Starts at 0 with no lower bound, so extra Decrement calls make it negative.
    /// </summary>
    private long _value;

    public string Name { get; }

    public TimeSpan LogInterval { get; }

    public long Value => Interlocked.Read(ref _value);

    public ManagedCounterMetric(string name, TimeSpan logInterval)
    {
        Name = name;
        LogInterval = logInterval;
    }

    public void Increment() => Interlocked.Increment(ref _value);

    public void Decrement() => Interlocked.Decrement(ref _value);
}
