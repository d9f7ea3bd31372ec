/*
 * Configuration pair of a payment type id and a view-mode string.
 */
using System;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config
{
    public sealed class PaymentSettings
    {
        public Guid PaymentTypeId { get; set; }

        public string ViewMode { get; set; }
    }
}
