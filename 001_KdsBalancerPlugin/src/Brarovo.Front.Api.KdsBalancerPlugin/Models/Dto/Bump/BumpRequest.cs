using System;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Bump;

/// <summary>
/// A request without orderId or clear reads as Guid.Empty and false, not as an error.
/// </summary>
public sealed class BumpRequest
{
    /// <summary>
    /// Код терминала
    /// </summary>
    [JsonProperty("terminal")]
    public string TerminalCode { get; set; }

    /// <summary>
    /// Id заказа
    /// </summary>
    [JsonProperty("orderId")]
    public Guid OrderId { get; set; }

    /// <summary>
    /// Требуется ли стереть состояние
    /// </summary>
    [JsonProperty("clear")]
    public bool NeedToClear { get; set; }
}
