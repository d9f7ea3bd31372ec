/*
 * Holds one metric reading, which MetricPublisher serializes to JSON as a single log line. The
 * timestamp is already formatted as a string.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Models
{
    public sealed class MetricLog
    {
        public string MetricName { get; }

        public string Timestamp { get; }

        public object Value { get; }

        public MetricLog(string metricName, string timestamp, object value)
        {
            MetricName = metricName;
            Timestamp = timestamp;
            Value = value;
        }
    }
}
