/*
 * Disposable metric with a category and a float value.
 */
using System;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

public interface IPerformanceCounterMetric : IMetric, IDisposable
{
    string Category { get; }

    float Value { get; }
}
