/*
 * Stores a balancing result for one kitchen order as JSON in the BalanceResult table.
 * Serialization names IBalanceResult as the declared type, and with TypeNameHandling.Auto,
 * Json.NET writes a $type entry for the concrete class. GetBalanceResult uses that entry to
 * rebuild the same concrete type. DateCreated is local time at creation.
 */
using System;
using Newtonsoft.Json;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.BalanceResult;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

public sealed class BalanceResult
{
    public const string TableName = "\"BalanceResult\"";

    private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
    {
        TypeNameHandling = TypeNameHandling.Auto
    };

    public Guid KitchenOrderId { get; private set; }

    public string BalanceResultJson { get; private set; }

    public DateTime DateCreated { get; set; }

    private BalanceResult()
    {
    }

    public static BalanceResult Create(Guid kitchenOrderId, IBalanceResult balanceResult)
    {
        return new BalanceResult
        {
            KitchenOrderId = kitchenOrderId,
            BalanceResultJson = JsonConvert.SerializeObject(balanceResult, typeof(IBalanceResult), JsonSettings),
            DateCreated = DateTime.Now
        };
    }

    public IBalanceResult GetBalanceResult() =>
        JsonConvert.DeserializeObject<IBalanceResult>(BalanceResultJson, JsonSettings);
}
