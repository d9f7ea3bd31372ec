/*
 * Stands in for a kitchen cooking item in tests. Every member of IKitchenOrderCookingItem is a
 * plain auto-property with a public setter, so a test can set course, timings, status, kitchen
 * section, size and identifiers directly, and no logic runs behind them.
 */
using System;
using System.Runtime.Serialization;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;

internal sealed class KitchenOrderCookingItemMock : IKitchenOrderCookingItem
{
    public OrderItemCourse Course { get; set; }
    public bool IsCookingStarted { get; set; }
    public DateTime PrintTime { get; set; }
    public DateTime? EstimatedCookingBeginTime { get; set; }
    public DateTime? Processing1BeginTime { get; set; }
    public DateTime? Processing2BeginTime { get; set; }
    public DateTime? Processing3BeginTime { get; set; }
    public DateTime? Processing4BeginTime { get; set; }
    public DateTime? ProcessingCompleteTime { get; set; }
    public DateTime? ServeTime { get; set; }
    public KitchenOrderItemProcessingStatus ProcessingStatus { get; set; }
    public TimeSpan? CookingTime { get; set; }
    public IRestaurantSection Kitchen { get; set; }
    public IProductSize Size { get; set; }
    public bool Deleted { get; set; }
    public int ServeGroupNumber { get; set; }
    public IKitchenOrderCookingItemComment Comment { get; set; }
    public Guid BaseOrderItemId { get; set; }
    public Guid Id { get; set; }

    /// <summary>
    /// The empty body means serializing the object through this method records no values, so a test
    /// needing serialized data cannot rely on it.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
    }
}
