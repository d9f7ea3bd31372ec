// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;

namespace Brarovo.Front.Host.Entities
{
    public sealed class PaymentItem : IPaymentItem
    {
        public Guid Id { get; set; }

        public PaymentStatus Status { get; set; }

        public decimal Sum { get; set; }

        public IPaymentType Type { get; set; }
    }
}
