// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Host.Entities
{
    public sealed class KitchenOrderProductItem : IKitchenOrderProductItem
    {
        public Guid Id { get; set; }

        public Guid BaseOrderItemId { get; set; }

        public bool Deleted { get; set; }

        public IRestaurantSection Kitchen { get; set; }

        public KitchenOrderItemProcessingStatus ProcessingStatus { get; set; }

        public decimal Amount { get; set; }

        public IProduct Product { get; set; }

        public List<KitchenOrderModifierItem> Modifiers { get; set; } = new List<KitchenOrderModifierItem>();

        IReadOnlyList<IKitchenOrderModifierItem> IKitchenOrderProductItem.Modifiers => Modifiers;

        public KitchenOrderProductItem Copy()
        {
            var copy = (KitchenOrderProductItem)MemberwiseClone();
            copy.Modifiers = Modifiers.Select(m => m.Copy()).ToList();
            return copy;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Id), Id);
        }
    }
}
