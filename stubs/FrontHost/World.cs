// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Host.Entities;

namespace Brarovo.Front.Host
{
    /// <summary>
    /// Front's fixed data (restaurant sections and kitchens, printers, products with tags, order types,
    /// payment types, the external notifications KDS terminals listen to), read from front.json.
    /// </summary>
    public sealed class World
    {
        public List<RestaurantSection> Sections { get; private set; }

        public List<ProductTagGroup> TagGroups { get; private set; }

        public List<Product> Products { get; private set; }

        public List<OrderType> OrderTypes { get; private set; }

        public List<PaymentType> PaymentTypes { get; private set; }

        public List<string> ExternalNotifications { get; private set; }

        public static World Load(string path)
        {
            var root = JsonNode.Parse(File.ReadAllText(path));
            var world = new World
            {
                Sections = root["RestaurantSections"].Deserialize<List<RestaurantSection>>(),
                TagGroups = root["ProductTagGroups"].Deserialize<List<ProductTagGroup>>(),
                OrderTypes = root["OrderTypes"].Deserialize<List<OrderType>>(),
                PaymentTypes = root["PaymentTypes"].Deserialize<List<PaymentType>>(),
                ExternalNotifications = root["ExternalNotifications"].Deserialize<List<string>>(),
                Products = new List<Product>()
            };
            foreach (var node in root["Products"].AsArray())
            {
                var tags = new List<IProductTag>();
                foreach (var tag in node["Tags"]?.AsObject() ?? new JsonObject())
                {
                    tags.Add(new ProductTag
                    {
                        Id = Guid.NewGuid(),
                        Group = world.TagGroups.Single(g => g.Name == tag.Key),
                        Value = (string)tag.Value
                    });
                }

                world.Products.Add(new Product
                {
                    Id = (Guid)node["Id"],
                    Number = (string)node["Number"],
                    Name = (string)node["Name"],
                    Price = (decimal)node["Price"],
                    Kitchen = world.Sections.Single(s => s.Name == (string)node["Kitchen"]),
                    ProductTags = tags
                });
            }

            return world;
        }

        /// <summary>Finds a product by name or number, ignoring case.</summary>
        public Product FindProduct(string nameOrNumber)
        {
            return Products.FirstOrDefault(p => string.Equals(p.Name, nameOrNumber, StringComparison.OrdinalIgnoreCase)
                                                || p.Number == nameOrNumber)
                   ?? throw new ArgumentException($"No product named or numbered '{nameOrNumber}' in front.json.");
        }
    }
}
