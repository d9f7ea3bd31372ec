/*
 * Immutable history entry for one order item, holding its id, product id and name under the keys
 * id, product_id and name.
 */
using System;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.History
{
    public sealed class OrderItemHistoryDto
    {
        [JsonProperty("id")]
        public Guid Id { get; }

        [JsonProperty("product_id")]
        public Guid ProductId { get; }

        [JsonProperty("name")]
        public string Name { get; }

        public OrderItemHistoryDto(Guid id, Guid productId, string name)
        {
            Id = id;
            ProductId = productId;
            Name = name;
        }
    }
}
