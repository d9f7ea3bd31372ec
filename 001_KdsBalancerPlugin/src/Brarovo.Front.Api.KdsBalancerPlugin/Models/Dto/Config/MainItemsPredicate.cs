using System;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config
{
    public sealed class MainItemsPredicate
    {
        /// <summary>
        /// A Guid here, unlike the string ProductionPlaceCode in AdjacentItemsPredicate, so entries
        /// of the two predicate types cannot be swapped.
        /// </summary>
        public Guid ProductionPlaceCode { get; set; }

        public string PreparationStatusCode { get; set; }

        /// <summary>
        /// Статус, с которым заказ переносится на терминал
        /// </summary>
        public string BumpToStatusCode { get; set; }
    }
}
