/*
 * Names of the business metrics: average print time in milliseconds, and pipeline events in the
 * queue.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Constants;

public static class BusinessMetricName
{
    public const string PrintTimeAverageMs = "PrintTimeAverageMs";

    public const string PipelineEventsInQueue = "PipelineEventsInQueue";
}
