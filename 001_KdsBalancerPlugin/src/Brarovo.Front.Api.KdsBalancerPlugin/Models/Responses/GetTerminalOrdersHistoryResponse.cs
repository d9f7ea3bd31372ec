/*
 * JSON response that carries a terminal's order history list, plus the error flag and message
 * inherited from Response.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.History;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Responses;

public sealed class GetTerminalOrdersHistoryResponse : Response
{
    [JsonProperty("ordersHistory")]
    public IList<OrderHistoryDto> OrdersHistory { get; set; }
}
