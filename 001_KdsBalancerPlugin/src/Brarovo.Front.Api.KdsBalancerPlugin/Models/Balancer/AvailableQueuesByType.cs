/*
 * Bundles the queues found for one queue type, keeping both its string id and its numeric code, so
 * they travel and log as one unit.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer
{
    public sealed class AvailableQueuesByType
    {
        public string QueueTypeId { get; }
        public int QueueTypeCode { get; }
        public IEnumerable<QueueData> Queues { get; }

        public AvailableQueuesByType(string queueTypeId, IEnumerable<QueueData> queues, int queueTypeCode)
        {
            QueueTypeId = queueTypeId;
            Queues = queues;
            QueueTypeCode = queueTypeCode;
        }

        /// <summary>
        /// Joins each queue's text with ";\n", so a type with two queues prints them on two lines
        /// inside one bracket pair.
        /// </summary>
        public override string ToString() => $"[ QueueType: {QueueTypeCode}, Queues: {string.Join(";\n", Queues)} ]";
    }
}
