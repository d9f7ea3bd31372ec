// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using System.Runtime.Serialization;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Host.Entities
{
    public sealed class KitchenOrderModifierItem : IKitchenOrderModifierItem
    {
        public Guid Id { get; set; }

        public decimal Amount { get; set; }

        public bool AmountIndependentOfParentAmount { get; set; }

        public bool Deleted { get; set; }

        public bool IsSeparate { get; set; }

        public IRestaurantSection Kitchen { get; set; }

        public KitchenOrderItemProcessingStatus ProcessingStatus { get; set; }

        public IProduct Product { get; set; }

        public KitchenOrderModifierItem Copy()
        {
            return (KitchenOrderModifierItem)MemberwiseClone();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Id), Id);
        }
    }
}
