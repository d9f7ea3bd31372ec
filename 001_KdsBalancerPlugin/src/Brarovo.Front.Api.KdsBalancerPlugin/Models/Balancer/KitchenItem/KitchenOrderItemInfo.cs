/*
 * Mutable record of one kitchen order item as the balancer tracks it: its status, a soft-delete
 * flag, and whether it may be balanced.
 */
using System;
using Newtonsoft.Json;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem
{
    public class KitchenOrderItemInfo
    {
        public Guid Id { get; set; }
        public Guid CookingPlace { get; set; }
        public string Name { get; set; }
        public KitchenOrderItemProcessingStatus ProcessingStatus { get; set; }
        /// <summary>
        /// JsonProperty lets Newtonsoft.Json fill this private setter. Otherwise only Delete sets
        /// it.
        /// </summary>
        [JsonProperty] public bool IsDeleted { get; private set; }
        public bool CanBeBalanced { get; set; }

        /// <summary>
        /// Five terminal statuses count as finished. Queued and cooking statuses do not.
        /// </summary>
        public bool IsFinished => ProcessingStatus is KitchenOrderItemProcessingStatus.Complete
            or KitchenOrderItemProcessingStatus.Served or KitchenOrderItemProcessingStatus.Processed
            or KitchenOrderItemProcessingStatus.Finished or KitchenOrderItemProcessingStatus.FinishedNotCooked;

        public void UpdateStatus(KitchenOrderItemProcessingStatus newStatus)
        {
            ProcessingStatus = newStatus;
        }

        public void Delete()
        {
            IsDeleted = true;
        }
    }
}
