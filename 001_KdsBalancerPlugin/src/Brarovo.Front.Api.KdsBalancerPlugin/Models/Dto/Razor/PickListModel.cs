/*
 * Settable view model grouping a kitchen order, a product tag group, a line name, a logger and the
 * plugin context service.
 */
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Razor
{
    public sealed class PickListModel
    {
        public IKitchenOrder KitchenOrder { get; set; }

        public IProductTagGroup SgTag { get; set; }

        public string LineName { get; set; }

        public IPluginLogger Log { get; set; }

        public IPluginContextService ContextService { get; set; }
    }
}
