/*
 * Implements an order as a set of settable properties, so a test builds one with only the fields
 * it needs. Every list-valued property starts as an empty list rather than null, so code can
 * enumerate items, payments, guests or discounts without null checks. Nullable references and
 * value fields keep their defaults. PluginContextServiceMock returns an instance from GetOrderById
 * and TryGetOrderById when the requested id equals Id.
 */
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors.Stubs;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;

/// <inheritdoc cref="IOrder"/>
internal sealed class OrderMock : IOrder
{
    public decimal FullSum { get; set; }

    public decimal ResultSum { get; set; }

    /// <summary>
    /// This is declared as a read-only list but initialized with a List. A test can replace the
    /// whole collection through the setter, while the interface only allows reading it.
    /// </summary>
    public IReadOnlyList<ITable> Tables { get; set; } = new List<ITable>();

    public OrderStatus Status { get; set; }

    public DateTime OpenTime { get; set; }

    public DateTime? BillTime { get; set; }

    public DateTime? CloseTime { get; set; }

    public int RepeatBillNumber { get; set; }

    public IReadOnlyList<IDiscountItem> Discounts { get; set; } = new List<IDiscountItem>();

    public IReadOnlyList<IAppliedDiscountItem> AppliedDiscounts { get; set; } = new List<IAppliedDiscountItem>();

    public IReadOnlyList<IAppliedDiscountItem> PaymentDiscounts { get; set; } = new List<IAppliedDiscountItem>();

    public int Number { get; set; }

    public IUser? Waiter { get; set; }

    public IReadOnlyList<Guid> CustomerIds { get; set; } = new List<Guid>();

    public IUser? Cashier { get; set; }

    public Guid? ReserveId { get; set; }

    public bool IsBanquetOrder { get; set; }

    public bool IsFastFoodOrder { get; set; }

    public decimal ProcessedPaymentsSum { get; set; }

    public int EstimatedGuestsCount { get; set; }

    public IOrderType? OrderType { get; set; }

    public IReadOnlyList<IOrderGuestItem> Guests { get; set; } = new List<IOrderGuestItem>();

    public string? OriginName { get; set; }

    public string? Comment { get; set; }

    /// <summary>
    /// With no assigned items, an order looks like one with no lines instead of failing on null.
    /// </summary>
    public IReadOnlyList<IOrderRootItem> Items { get; set; } = new List<IOrderRootItem>();

    public IReadOnlyList<IRemovedOrderItem> RemovedItems { get; set; } = new List<IRemovedOrderItem>();

    public IReadOnlyList<IPaymentItem> Payments { get; set; } = new List<IPaymentItem>();

    public IReadOnlyList<IPaymentItem> Donations { get; set; } = new List<IPaymentItem>();

    public DateTime? PricingTime { get; set; }

    /// <summary>
    /// Unlike the other collections this is a mutable IList, so cheque numbers can be appended to
    /// the default list in place.
    /// </summary>
    public IList<int> FiscalChequeNumbers { get; set; } = new List<int>();

    public IBraratroCard51OrderInfo? BraratroCard51Info { get; set; }

    public bool WasPrepaid { get; set; }

    public bool IsTopCookingPriority { get; set; }

    public int CookingPriority { get; set; }

    public IPriceCategory? PriceCategory { get; set; }

    public string? TabName { get; set; }

    public Guid? StornedOrderId { get; set; }

    public IReadOnlyList<IOrderCombo> Combos { get; set; } = new List<IOrderCombo>();

    public Guid LastChangedTerminalId { get; set; }

    public string? ExternalNumber { get; set; }

    public Guid? ParentOrderId { get; set; }

    public Guid? GroupOrderId { get; set; }

    public ChequeAdditionalInfo? ChequeAdditionalInfo { get; set; }

    /// <summary>
    /// The context mock's lookups compare against this value. It is Guid.Empty unless a test sets
    /// it.
    /// </summary>
    public Guid Id { get; set; }

    public long Version { get; set; }

    public int Revision { get; set; }

    /// <summary>
    /// Serialization does nothing here, so serializing an instance stores no fields.
    /// </summary>
    [SecurityCritical]
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // NOP
    }

    /// <summary>
    /// This mirrors Id, so the stub id always equals the order id.
    /// </summary>
    public Guid? StubId => Id;
}
