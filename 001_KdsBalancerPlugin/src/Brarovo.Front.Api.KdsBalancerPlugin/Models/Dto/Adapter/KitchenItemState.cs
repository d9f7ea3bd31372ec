/*
 * JSON record for one kitchen item: its id, product id, product quantity as a decimal, display
 * name, and its list of state-history entries read from the states key.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Adapter;

public sealed class KitchenItemState
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("states")]
    public List<StateHistory> StateHistory { get; set; }

    [JsonProperty("productId")]
    public Guid ProductId { get; set; }

    [JsonProperty("productQty")]
    public decimal ProductQuantity { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
}
