using System;
using System.Runtime.Serialization;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.DataTransferObjects;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;

internal sealed class KitchenOrderModifierItemMock : IKitchenOrderModifierItem
{
    public decimal Amount { get; set; }
    public bool AmountIndependentOfParentAmount { get; set; }
    public bool IsHidden { get; set; }
    public IProduct Product { get; set; }
    public IRestaurantSection Kitchen { get; set; }
    public bool Deleted { get; set; }
    public DateTime? EstimatedCookingBeginTime { get; set; }
    public DateTime? Processing1BeginTime { get; set; }
    public DateTime? Processing2BeginTime { get; set; }
    public DateTime? Processing3BeginTime { get; set; }
    public DateTime? Processing4BeginTime { get; set; }
    public DateTime? ProcessingCompleteTime { get; set; }
    public DateTime? ServeTime { get; set; }
    public KitchenOrderItemProcessingStatus ProcessingStatus { get; set; }
    public TimeSpan? CookingTime { get; set; }
    public bool IsSeparate { get; set; }
    /// <summary>
    /// Holds whatever Guid a test assigns; nothing here checks it against a real order modifier.
    /// </summary>
    public Guid BaseOrderModifierId { get; set; }
    public FoodValue FoodValue { get; set; }
    public Guid Id { get; set; }

    /// <summary>
    /// The empty body writes nothing during serialization, so the mock needs no serialization
    /// setup.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
    }
}
