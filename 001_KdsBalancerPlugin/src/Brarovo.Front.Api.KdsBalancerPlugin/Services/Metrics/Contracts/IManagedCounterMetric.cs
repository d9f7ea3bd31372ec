/*
 * Counter metric that callers raise and lower through Increment and Decrement.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

public interface IManagedCounterMetric : ICounterMetric
{
    void Increment();

    void Decrement();
}
