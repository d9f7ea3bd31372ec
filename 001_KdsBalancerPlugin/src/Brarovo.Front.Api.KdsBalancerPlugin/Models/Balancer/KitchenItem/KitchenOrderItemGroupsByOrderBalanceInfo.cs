/*
 * A set of order items assigned together to one queue for one queue type, used when balancing by
 * order. The type id, code and queue stay fixed. The item list, balance flag and finished flag
 * change through Finish and Merge. IsFinished has a private setter, but JsonProperty lets
 * Newtonsoft.Json set it when deserialising.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem
{
    public sealed class KitchenOrderItemGroupsByOrderBalanceInfo
    {
        public string QueueTypeId { get; }
        public int QueueTypeCode { get; }
        public bool CanBeBalanced { get; private set; }

        [JsonProperty] public bool IsFinished { get; private set; }

        public List<KitchenOrderItemInfo> KitchenOrderItemInfos { get; private set; }

        public QueueData QueueData { get; }

        public KitchenOrderItemGroupsByOrderBalanceInfo(
            string queueTypeId,
            int queueTypeCode,
            List<KitchenOrderItemInfo> kitchenOrderItemInfos,
            QueueData queueData,
            bool canBeBalanced)
        {
            QueueTypeId = queueTypeId;
            QueueTypeCode = queueTypeCode;
            KitchenOrderItemInfos = kitchenOrderItemInfos;
            QueueData = queueData;
            CanBeBalanced = canBeBalanced;
        }

        public void Finish()
        {
            IsFinished = true;
        }
        
        public void Merge(KitchenOrderItemGroupsByOrderBalanceInfo another)
        {
            // Items are appended to this group's own list without checking for duplicate Ids.
            foreach (var item in another.KitchenOrderItemInfos)
            {
                KitchenOrderItemInfos.Add(item);
            }

            // The flags are overwritten rather than combined, so merging in an unfinished group
            // reopens this one.
            IsFinished = another.IsFinished;
            CanBeBalanced = another.CanBeBalanced;
        }
    }
}
