/*
 * JSON record pairing a deleted item's Guid id with an integer state code.
 */
using System;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Adapter;

public sealed class DeletedItemState
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("state")]
    public int State { get; set; }
}
