/*
 * Read-only picture of one order and its kitchen order: identifiers, number, statuses, source,
 * payment details, order type, kitchen items and previously saved deleted items. Every value is
 * set once in the constructor and exposed through get-only properties.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Context
{
    public sealed class OrderContext
    {
        public Guid OrderId { get; }
        public Guid KitchenOrderId { get; }
        public int OrderNumber { get; }
        public OrderStatus OrderStatus { get; }
        public KitchenOrderState State { get; }
        public string SourceName { get; }
        public bool IsPaymentProcessed { get; }
        public bool SkipCar { get; }
        public IReadOnlyCollection<Guid> PaymentTypeIds { get; }
        public Guid? OrderTypeId { get; }
        public KitchenOrderProcessingStatus KitchenProcessingStatus { get; }
        public IReadOnlyCollection<KitchenOrderItem> KitchenItems { get; }
        public IReadOnlyCollection<DeletedKitchenItem> SavedDeletedItems { get; }

        /// <summary>
        /// The originName argument is stored as SourceName. Collections are kept as the given
        /// references, so later changes made by the caller show through here; OrderTypeId may be
        /// null.
        /// </summary>
        public OrderContext(Guid orderId, Guid kitchenOrderId, int orderNumber, OrderStatus orderStatus, KitchenOrderState state,
            string originName, bool isPaymentProcessed, bool skipCar, IReadOnlyCollection<Guid> paymentTypeIds, Guid? orderTypeId,
            KitchenOrderProcessingStatus kitchenProcessingStatus, IReadOnlyCollection<KitchenOrderItem> kitchenItems, IReadOnlyCollection<DeletedKitchenItem> savedDeletedItems)
        {
            OrderId = orderId;
            KitchenOrderId = kitchenOrderId;
            OrderNumber = orderNumber;
            OrderStatus = orderStatus;
            State = state;
            SourceName = originName;
            IsPaymentProcessed = isPaymentProcessed;
            SkipCar = skipCar;
            PaymentTypeIds = paymentTypeIds;
            OrderTypeId = orderTypeId;
            KitchenProcessingStatus = kitchenProcessingStatus;
            KitchenItems = kitchenItems;
            SavedDeletedItems = savedDeletedItems;
        }
    }
}
