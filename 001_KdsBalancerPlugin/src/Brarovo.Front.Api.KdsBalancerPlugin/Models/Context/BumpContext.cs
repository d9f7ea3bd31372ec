/*
 * Carries one bump request for an order: inputs fixed at construction, then the resulting order
 * state and item changes filled in later by Update.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Extensions;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Bump;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Context
{
    public sealed class BumpContext
    {
        public Guid OrderId { get; }
        public bool NeedToClear { get; }
        public string TerminalCode { get; }

        public KitchenOrderState? NewOrderState { get; private set; }
        public IReadOnlyCollection<OrderItemUpdate> ItemUpdates { get; private set; }

        /// <summary>
        /// A null or empty terminal code marks the bump as automatic rather than made from a
        /// terminal.
        /// </summary>
        public bool IsAutomatic
        {
            get => string.IsNullOrEmpty(TerminalCode);
        }

        /// <summary>
        /// True once Update has supplied a new order state or a non-empty set of item updates.
        /// </summary>
        public bool HasAnyUpdates
        {
            get => NewOrderState.HasValue || !ItemUpdates.IsNullOrEmpty();
        }

        public BumpContext(Guid orderId, bool needToClear, string terminalCode = null)
        {
            OrderId = orderId;
            NeedToClear = needToClear;
            TerminalCode = terminalCode;
        }

        /// <summary>
        /// Overwrites both results on each call, so passing null drops an earlier value.
        /// </summary>
        public void Update(KitchenOrderState? newOrderState, IReadOnlyCollection<OrderItemUpdate> itemUpdates)
        {
            NewOrderState = newOrderState;
            ItemUpdates = itemUpdates;
        }
    }
}
