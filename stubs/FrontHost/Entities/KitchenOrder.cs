// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Organization;

namespace Brarovo.Front.Host.Entities
{
    /// <summary>An order's kitchen order. Front hands out snapshots: a change makes a copy with a higher revision.</summary>
    public sealed class KitchenOrder : IKitchenOrder
    {
        public Guid Id { get; set; }

        public int Revision { get; set; }

        public Guid BaseOrderId { get; set; }

        public int Number { get; set; }

        public string OriginName { get; set; }

        public IOrderType OrderType { get; set; }

        public KitchenOrderProcessingStatus ProcessingStatus { get; set; }

        public List<KitchenOrderProductItem> Items { get; set; } = new List<KitchenOrderProductItem>();

        public Dictionary<string, ExternalDataItem> ExternalData { get; set; } = new Dictionary<string, ExternalDataItem>();

        IReadOnlyList<IKitchenOrderCookingItem> IKitchenOrder.Items => Items;

        IReadOnlyDictionary<string, ExternalDataItem> IKitchenOrder.ExternalData => ExternalData;

        public KitchenOrder Copy()
        {
            var copy = (KitchenOrder)MemberwiseClone();
            copy.Items = Items.Select(i => i.Copy()).ToList();
            copy.ExternalData = new Dictionary<string, ExternalDataItem>(ExternalData);
            return copy;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Id), Id);
        }
    }
}
