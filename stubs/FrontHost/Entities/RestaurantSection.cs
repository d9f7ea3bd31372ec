// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Host.Entities
{
    /// <summary>A restaurant section; the kitchens (cooking places) are sections too.</summary>
    public sealed class RestaurantSection : IRestaurantSection
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>The section's dish printer, or null.</summary>
        public PrinterQueueRef Printer { get; set; }
    }
}
