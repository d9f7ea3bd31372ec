/*
 * Three integer codes (queue type, group and queue) that place an order in a queue, read from
 * snake_case JSON keys.
 */
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Adapter
{
    public sealed class KitchenOrderQueueData
    {
        [JsonProperty("query_type_code")]
        public int QueueTypeCode { get; set; }

        [JsonProperty("group_code")]
        public int GroupCode { get; set; }

        [JsonProperty("queue_code")]
        public int QueueCode { get; set; }
    }
}
