// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using Brarovo.Front.Api.Data.Assortment;

namespace Brarovo.Front.Host.Entities
{
    public sealed class ProductTagGroup : IProductTagGroup
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
