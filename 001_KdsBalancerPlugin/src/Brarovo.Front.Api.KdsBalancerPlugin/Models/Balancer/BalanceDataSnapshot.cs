/*
 * Captures the seven lookup tables of a BalanceData at one moment, so readers work with one
 * consistent set while the live object is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Queue = Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Queue;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer
{
    public sealed class BalanceDataSnapshot
    {
        public ImmutableArray<string> QueueTypesWithAllEnabledCookingPlaces { get; }
        public IReadOnlyDictionary<Guid, string[]> QueueTypesByCookingPlaceIdMap { get; }
        public IReadOnlyDictionary<string, List<Queue>> QueuesByQueueTypeMap { get; }
        public IReadOnlyDictionary<Queue, QueueGroup> QueueGroupByQueueMap { get; }
        public IReadOnlyDictionary<string, List<QueueGroup>> QueueGroupsBySourceMap { get; }
        public IReadOnlyDictionary<string, int> QueueTypeCodeByQueueTypeIdMap { get; }
        public IReadOnlyList<QueueGroup> EmptySourceGroups { get; }

        /// <summary>
        /// Copies references, not contents. BalanceData.UpdateSettings and Clear assign new
        /// collections rather than editing the old ones, so a snapshot keeps the previous tables,
        /// though the queue and group objects inside are still shared.
        /// </summary>
        public BalanceDataSnapshot(BalanceData balanceData)
        {
            QueueTypesWithAllEnabledCookingPlaces = balanceData.QueueTypesWithAllEnabledCookingPlaces;
            QueueTypesByCookingPlaceIdMap = balanceData.QueueTypesByCookingPlaceIdMap;
            QueuesByQueueTypeMap = balanceData.QueuesByQueueTypeMap;
            QueueGroupByQueueMap = balanceData.QueueGroupByQueueMap;
            QueueGroupsBySourceMap = balanceData.QueueGroupsBySourceMap;
            QueueTypeCodeByQueueTypeIdMap = balanceData.QueueTypeCodeByQueueTypeIdMap;
            EmptySourceGroups = balanceData.EmptySourceGroups;
        }
    }
}
