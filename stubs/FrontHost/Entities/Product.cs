// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;

namespace Brarovo.Front.Host.Entities
{
    public sealed class Product : IProduct
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public IReadOnlyList<IProductTag> ProductTags { get; set; }

        public decimal Price { get; set; }

        /// <summary>The kitchen (cooking place) where the product is cooked.</summary>
        public RestaurantSection Kitchen { get; set; }
    }
}
