/*
 * JSON response that describes one terminal: its id, code, name and active flag. It also carries
 * display switches for order source, type, section, packing type, queue code, non-revenue payments
 * and cancelled orders, a list of order sources to show, a terminal mode string, and bump and
 * combo-tag options. JsonProperty attributes fix the wire names, so renaming a C# property leaves
 * the JSON unchanged.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Responses;

public sealed class TerminalStatusResponse : Response
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("code")]
    public string Code { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("isActive")]
    public bool IsActive { get; set; }

    [JsonProperty("showOrderSource")]
    public bool ShowOrderSource { get; set; }

    [JsonProperty("orderSourceToShow")]
    public List<string> OrderSourceToShow { get; set; }

    [JsonProperty("showOrderType")]
    public bool ShowOrderType { get; set; }

    [JsonProperty("showOrderSection")]
    public bool ShowOrderSection { get; set; }

    [JsonProperty("showOrderItemPackingType")]
    public bool ShowOrderItemPackingType { get; set; }

    [JsonProperty("showQueueCode")]
    public bool ShowQueueCode { get; set; }

    [JsonProperty("showNonRevenuePayments")]
    public bool ShowNonRevenuePayments { get; set; }

    [JsonProperty("showCancelledOrders")]
    public bool ShowCancelledOrders { get; set; }

    [JsonProperty("terminalMode")]
    public string TerminalMode { get; set; }

    [JsonProperty("bumpAllMultiOrders")]
    public bool BumpAllMultiOrders { get; set; }

    [JsonProperty("showTagForDishesInTheCombo")]
    public bool ShowTagForDishesInTheCombo { get; set; }
}
