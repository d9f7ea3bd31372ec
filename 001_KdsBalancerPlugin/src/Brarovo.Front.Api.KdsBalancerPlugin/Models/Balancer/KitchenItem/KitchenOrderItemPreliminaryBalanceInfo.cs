/*
 * An item before balancing, listing the queues it could be assigned to, grouped by queue type.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem
{
    public sealed class KitchenOrderItemPreliminaryBalanceInfo
    {
        public Guid Id { get; set; }

        public Guid CookingPlace { get; set; }

        public string Name { get; set; }

        public KitchenOrderItemProcessingStatus ProcessingStatus { get; set; }

        public List<AvailableQueuesByType> AvailableQueuesByType { get; set; }

        /// <summary>
        /// An empty list of available queues means the item cannot be balanced.
        /// </summary>
        public bool CanBeBalanced => AvailableQueuesByType.Count > 0;

        public override string ToString()
        {
            // Entries are joined with a semicolon and a newline, so the text can span several
            // lines.
            return
                $"Name: {Name}, CookingPlace: {CookingPlace}, Status: {ProcessingStatus}, AvailableQueuesByType: {string.Join(";\n", AvailableQueuesByType)}";
        }
    }
}
