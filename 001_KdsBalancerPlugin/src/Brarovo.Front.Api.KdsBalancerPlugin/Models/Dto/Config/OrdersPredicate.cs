/*
 * Raw order filter for a terminal, as read from configuration; OrderPredicate.CreateFrom turns
 * these lists into hash sets and converts the status strings to KitchenOrderState values.
 */
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config
{
    public sealed class OrdersPredicate
    {
        public List<Guid> ShowOrderTypes { get; set; }

        public List<int> ShowQueueCodes { get; set; }

        public List<string> ShowSourceCodes { get; set; }

        public List<string> ShowStatuses { get; set; }

        public string BumpToStatusCode { get; set; }
    }
}
