/*
 * Configuration entry of three string codes: production place, preparation status and the status
 * to bump to.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config
{
    public sealed class AdjacentItemsPredicate
    {
        public string ProductionPlaceCode { get; set; }

        public string PreparationStatusCode { get; set; }

        public string BumpToStatusCode { get; set; }
    }
}
