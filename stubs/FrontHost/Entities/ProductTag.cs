// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using Brarovo.Front.Api.Data.Assortment;

namespace Brarovo.Front.Host.Entities
{
    public sealed class ProductTag : IProductTag
    {
        public Guid Id { get; set; }

        public IProductTagGroup Group { get; set; }

        public string Value { get; set; }
    }
}
