// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Payments;

namespace Brarovo.Front.Host.Entities
{
    /// <summary>An order. Front hands out snapshots: a change makes a copy with a higher revision.</summary>
    public sealed class Order : IOrder
    {
        public Guid Id { get; set; }

        public int Revision { get; set; }

        public int Number { get; set; }

        public OrderStatus Status { get; set; }

        public decimal ResultSum { get; set; }

        public decimal ProcessedPaymentsSum { get; set; }

        public IOrderType OrderType { get; set; }

        public List<PaymentItem> Payments { get; set; } = new List<PaymentItem>();

        IReadOnlyList<IPaymentItem> IOrder.Payments => Payments;

        public Order Copy()
        {
            var copy = (Order)MemberwiseClone();
            copy.Payments = new List<PaymentItem>(Payments);
            return copy;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Id), Id);
        }
    }
}
