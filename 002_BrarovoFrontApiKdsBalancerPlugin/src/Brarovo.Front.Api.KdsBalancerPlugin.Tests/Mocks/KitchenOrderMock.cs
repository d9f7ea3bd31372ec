/*
 * A settable in-memory IKitchenOrder for tests. It has plain properties for the order header, a
 * list that AddItem appends to, and external data stored by key.
 */
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Organization;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;

/// <inheritdoc cref="IKitchenOrder"/>
internal sealed class KitchenOrderMock : IKitchenOrder
{
    private readonly List<IKitchenOrderCookingItem> _items = new List<IKitchenOrderCookingItem>();
    private readonly Dictionary<string, ExternalDataItem> _externalData = new Dictionary<string, ExternalDataItem>();

    public Guid Id { get; set; }

    public int Revision { get; set; }

    public Guid BaseOrderId { get; set; }

    public int Number { get; set; }

    public string? OriginName { get; set; }

    public IOrderType? OrderType { get; set; }

    public KitchenOrderProcessingStatus ProcessingStatus { get; set; }

    /// <summary>
    /// Exposes the backing list itself, so items added later show up through an Items reference
    /// taken earlier.
    /// </summary>
    public IReadOnlyList<IKitchenOrderCookingItem> Items => _items;

    public IReadOnlyDictionary<string, ExternalDataItem> ExternalData => _externalData;

    public void AddItem(IKitchenOrderCookingItem item)
    {
        _items.Add(item);
    }

    public void UpdateExternalData(string key, string value)
    {
        // Indexer assignment overwrites an existing key instead of throwing, and every value is
        // stored with the flag true.
        _externalData[key] = new ExternalDataItem(value, true);
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // NOP
    }
}
