/*
 * Turns a configured OrdersPredicate into a lookup-friendly form whose properties are set only in
 * the private constructor. CreateFrom is the only way to build one. It replaces each list with a
 * hash set, or with an empty array when the list or the whole predicate is null. It also converts
 * status code strings to KitchenOrderState values through KitchenStatusHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.KdsBalancerPlugin.Extensions;
using Brarovo.Front.Api.KdsBalancerPlugin.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing.Predicates
{
    internal sealed class OrderPredicate
    {
        public IReadOnlyCollection<Guid> OrderTypes { get; private set; }

        public IReadOnlyCollection<int> QueueCodes { get; private set; }

        public IReadOnlyCollection<string> SourceCodes { get; private set; }

        public IReadOnlyCollection<KitchenOrderState> OrderStates { get; private set; }
        public KitchenOrderState? NextStatus { get; private set; }

        private OrderPredicate(
            IReadOnlyCollection<Guid> orderTypes,
            IReadOnlyCollection<int> queueCodes,
            IReadOnlyCollection<string> sourceCodes,
            IReadOnlyCollection<KitchenOrderState> orderStates,
            KitchenOrderState? nextStatus)
        {
            OrderTypes = orderTypes;
            QueueCodes = queueCodes;
            SourceCodes = sourceCodes;
            OrderStates = orderStates;
            NextStatus = nextStatus;
        }

        public static OrderPredicate CreateFrom(OrdersPredicate ordersPredicate)
        {
            // The casts give HashSet and array a common type so that ?? compiles. Duplicate
            // entries in a list collapse into one.
            IReadOnlyCollection<Guid> orderTypes = (IReadOnlyCollection<Guid>)ordersPredicate?.ShowOrderTypes?.ToHashSet() ?? Array.Empty<Guid>();
            IReadOnlyCollection<int> queueCodes = (IReadOnlyCollection<int>)ordersPredicate?.ShowQueueCodes?.ToHashSet() ?? Array.Empty<int>();
            // Source codes compare ignoring case, so ABC and abc in the configuration count as one
            // code.
            IReadOnlyCollection<string> sources = (IReadOnlyCollection<string>)ordersPredicate?.ShowSourceCodes?.ToHashSet(StringComparer.OrdinalIgnoreCase) ?? Array.Empty<string>();
            IReadOnlyCollection<KitchenOrderState> orderStates = Array.Empty<KitchenOrderState>();
            // Statuses are converted only when the list has entries; otherwise orderStates stays
            // an empty array.
            if (ordersPredicate != null && !ordersPredicate.ShowStatuses.IsNullOrEmpty())
            {
                orderStates = ConvertToOrderStates(ordersPredicate.ShowStatuses).ToHashSet();
            }

            // NextStatus is null when BumpToStatusCode is null or empty, which includes the case
            // where ordersPredicate itself is null.
            return new OrderPredicate(orderTypes, queueCodes, sources, orderStates, ConvertToOrderState(ordersPredicate?.BumpToStatusCode));
        }

        private static KitchenOrderState? ConvertToOrderState(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }

            return KitchenStatusHelper.ConvertToKitchenOrderState(code);
        }

        /// <summary>
        /// Lazy. Null or empty codes, and any conversion that returns no value, are skipped: ["",
        /// code] keeps only the converted code. CreateFrom materializes the result at once with
        /// ToHashSet.
        /// </summary>
        private static IEnumerable<KitchenOrderState> ConvertToOrderStates(IEnumerable<string> codes)
        {
            return codes
                .Select(ConvertToOrderState)
                .Where(s => s.HasValue)
                .Select(s => s!.Value);
        }
    }
}
