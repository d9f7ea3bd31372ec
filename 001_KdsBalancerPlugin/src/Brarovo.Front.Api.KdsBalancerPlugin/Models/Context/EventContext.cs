/*
 * Mutable state for one kitchen order event: its correlation id, the orders it concerns, flags set
 * during processing, any exception, and a completion source that waiters can await.
 */
using System;
using System.Threading.Tasks;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Context
{
    public sealed class EventContext
    {
        public Guid CorrelationId { get; private set; }
        public IKitchenOrder KitchenOrder { get; private set; }
        public IOrder Order { get; private set; }
        public bool AbortProcessing { get; private set; }
        public bool IsFinalOrderProcessing { get; private set; }
        /// <summary>
        /// A new source is made per context, so each event has its own awaitable completion.
        /// </summary>
        public TaskCompletionSource<bool> EventCompleted { get; private set; }
        public Exception Exception { get; private set; }

        public EventContext(Guid correlationId, IKitchenOrder kitchenOrder, IOrder order = null)
        {
            CorrelationId = correlationId;
            KitchenOrder = kitchenOrder;
            Order = order;
            EventCompleted = new TaskCompletionSource<bool>();
        }

        /// <summary>
        /// Abort and Finish only ever set their flags to true; nothing here resets them.
        /// </summary>
        public void Abort() => AbortProcessing = true;

        public void SetOrder(IOrder order) => Order = order;

        public void SetKitchenOrder(IKitchenOrder kitchenOrder) => KitchenOrder = kitchenOrder;

        public void Finish() => IsFinalOrderProcessing = true;

        public void SetException(Exception exception) => Exception = exception;
    }
}
