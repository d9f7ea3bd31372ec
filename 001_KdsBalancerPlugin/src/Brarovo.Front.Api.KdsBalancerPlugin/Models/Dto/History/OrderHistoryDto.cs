/*
 * Immutable history record of one order, serialized by Newtonsoft: its id, number, change time, a
 * state entry and its items. All properties are get-only and set once in the constructor, so an
 * instance cannot change after it is created.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.History
{
    public sealed class OrderHistoryDto
    {
        [JsonProperty("orderId")]
        public Guid OrderId { get; }

        [JsonProperty("orderNumber")]
        public int OrderNumber { get; }

        /// <summary>
        /// Serialized as changed, the same key OrderStateHistoryDto uses for its own time.
        /// </summary>
        [JsonProperty("changed")]
        public DateTime BumpDate { get; }

        [JsonProperty("state")]
        public OrderStateHistoryDto State { get; }

        [JsonProperty("items")]
        public IReadOnlyCollection<OrderItemHistoryDto> Items { get; }

        public OrderHistoryDto(
            Guid orderId,
            int orderNumber,
            DateTime bumpDate,
            OrderStateHistoryDto state,
            IReadOnlyCollection<OrderItemHistoryDto> items)
        {
            OrderId = orderId;
            OrderNumber = orderNumber;
            BumpDate = bumpDate;
            State = state;
            Items = items;
        }
    }
}
