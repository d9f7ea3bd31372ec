/*
 * Settable view model grouping a kitchen order, the id of one of its items, two product tag
 * groups, line and cash names, a logger and the plugin context service. LineName and CashName can
 * be set only from within this assembly.
 */
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Razor
{
    public sealed class SpecGrillModel
    {
        public string LineName { get; internal set; }

        public string CashName { get; internal set; }

        public IKitchenOrder KitchenOrder { get; set; }

        public IProductTagGroup SgTag { get; set; }

        public IProductTagGroup PsgTag { get; set; }

        public Guid OrderItemId { get; set; }

        public IPluginLogger Log { get; set; }

        public IPluginContextService ContextService { get; set; }
    }
}
