/*
 * Immutable state entry in an order history: the kitchen order state, the time it changed, and the
 * terminal code, under the keys state, changed and terminal.
 */
using System;
using Newtonsoft.Json;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.History
{
    public sealed class OrderStateHistoryDto
    {
        [JsonProperty("state")]
        public KitchenOrderState BumpState { get; }

        [JsonProperty("changed")]
        public DateTime BumpDate { get; }

        [JsonProperty("terminal")]
        public string TerminalCode { get; }

        /// <summary>
        /// Takes the date before the state, which is the reverse of the property order.
        /// </summary>
        public OrderStateHistoryDto(DateTime bumpDate, KitchenOrderState bumpState, string terminalCode)
        {
            BumpDate = bumpDate;
            BumpState = bumpState;
            TerminalCode = terminalCode;
        }
    }
}
