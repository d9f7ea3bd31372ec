using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Queue = Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Queue;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer
{
    /// <summary>
    /// Lookup tables derived from PluginConfiguration. UpdateSettings replaces each property with a
    /// new collection rather than editing the old one in place.
    /// </summary>
    public sealed class BalanceData
    {
        public ImmutableArray<string> QueueTypesWithAllEnabledCookingPlaces { get; private set; }
        /// <summary>
        /// Сопоставляет идентификаторы кулинарного места с соответствующими типами очереди.
        /// </summary>
        public IReadOnlyDictionary<Guid, string[]> QueueTypesByCookingPlaceIdMap { get; private set; }
        /// <summary>
        /// Сопоставляет типы очереди с соответствующими очередями.
        /// </summary>
        public IReadOnlyDictionary<string, List<Queue>> QueuesByQueueTypeMap { get; private set; }
        /// <summary>
        /// Сопоставляет очередь с соответствующей <see cref="QueueGroup"/>.
        /// </summary>
        public IReadOnlyDictionary<Queue, QueueGroup> QueueGroupByQueueMap { get; private set; }
        /// <summary>
        /// Сопоставляет источник с соответствующими <see cref="QueueGroup"/>.
        /// </summary>
        public IReadOnlyDictionary<string, List<QueueGroup>> QueueGroupsBySourceMap { get; private set; }
        /// <summary>
        /// Сопоставляет идентификаторы типов очередей с кодом типа очереди.
        /// </summary>
        public IReadOnlyDictionary<string, int> QueueTypeCodeByQueueTypeIdMap { get; private set; }

        public IReadOnlyList<QueueGroup> EmptySourceGroups { get; private set; }

        private BalanceData(PluginConfiguration pluginConfiguration)
        {
            UpdateSettings(pluginConfiguration);
        }

        public static BalanceData Create(PluginConfiguration pluginConfiguration) =>
            new BalanceData(pluginConfiguration);

        public void UpdateSettings(PluginConfiguration pluginConfiguration)
        {
            var queueTypes = pluginConfiguration.QueueTypes;

            QueueTypesWithAllEnabledCookingPlaces = queueTypes
                .Where(qt => qt.UseAllCookingPlaces) // Берем типы очередей, которые распределяют заказы с любого кулинарного места
                .Select(qt => qt.Id)
                .ToImmutableArray();

            // Example: type A on places P1 and P2, plus type B on P1, gives P1 → [A, B] and P2 →
            // [A]. Types that use all cooking places are left out of this map.
            QueueTypesByCookingPlaceIdMap = queueTypes
                .Where(qt => !qt.UseAllCookingPlaces && qt.CookingPlaces != null) // Берем все кулинарные места с их типами очередей, если они не распределяются с любого кулинарного места
                .SelectMany(qt => qt.CookingPlaces.Select(cp => (cp, qt)))
                .GroupBy(x => x.cp)
                .ToDictionary(g => g.Key, g => g.Select(x => x.qt.Id).ToArray());

            // A duplicate or null queue type Id throws here.
            QueueTypeCodeByQueueTypeIdMap = queueTypes.ToDictionary(qt => qt.Id, qt => qt.Code);

            var queueGroups = pluginConfiguration.QueueGroups;
            // EmptySourceGroups ends up holding only groups that have at least one queue and no
            // sources.
            var nonEmptyGroups = queueGroups.Where(g => g != null && g.Queues != null && g.Queues.Count > 0); // Берем все QueueGroup, которые не пустые
            EmptySourceGroups = nonEmptyGroups.Where(qg => qg.Sources == null || qg.Sources.Count == 0).ToList(); // Берем все QueueGroup, которые не привязаны к какому-либо источнику
            QueueGroupsBySourceMap = BuildQueueGroupsBySourceMap(queueGroups);
            QueuesByQueueTypeMap = BuildQueuesByQueueTypeMap(queueGroups);
            QueueGroupByQueueMap = BuildQueueGroupByQueueMap(queueGroups);
        }

        /// <summary>
        /// Sets empty collections rather than null, so lookups after Clear find nothing instead of
        /// throwing.
        /// </summary>
        public void Clear()
        {
            QueueTypesWithAllEnabledCookingPlaces = ImmutableArray<string>.Empty;
            QueueTypesByCookingPlaceIdMap = new Dictionary<Guid, string[]>();
            QueuesByQueueTypeMap = new Dictionary<string, List<Queue>>();
            QueueGroupByQueueMap = new Dictionary<Queue, QueueGroup>();
            QueueGroupsBySourceMap = new Dictionary<string, List<QueueGroup>>();
            QueueTypeCodeByQueueTypeIdMap = new Dictionary<string, int>();
            EmptySourceGroups = new List<QueueGroup>();
        }

        private static Dictionary<string, List<QueueGroup>> BuildQueueGroupsBySourceMap(List<QueueGroup> queueGroups)
        {
            // Sources are matched ignoring case, so "Pos" and "POS" share one list.
            var sourceGroupsMap = new Dictionary<string, List<QueueGroup>>(StringComparer.OrdinalIgnoreCase);
            foreach (var group in queueGroups)
            {
                if (group.Sources is null)
                    continue;

                foreach (var source in group.Sources)  // Если не обрабатывать null QueueGroup.Sources, случится NullReferenceException
                {
                    if (!sourceGroupsMap.TryGetValue(source, out var groups))
                    {
                        groups = new List<QueueGroup>();
                        // При при последующей записи новых QueueGroup список не будет создаваться заново
                        sourceGroupsMap[source] = groups;
                    }

                    // Groups are deduplicated by Code, not by reference. The first group with a
                    // given code under a source wins.
                    if (!groups.Any(g => g.Code == group.Code))
                    {
                        groups.Add(group); // Может возникнуть ситуация, когда один и тот же источник оказался в разных QueueGroup 
                    }
                }
            }

            // The copy passes the comparer again; without it, lookups would become case-sensitive.
            return sourceGroupsMap.ToDictionary(pair => pair.Key, pair => pair.Value, StringComparer.OrdinalIgnoreCase);
        }

        private static Dictionary<string, List<Queue>> BuildQueuesByQueueTypeMap(List<QueueGroup> queueGroups)
        {
            var queuesByQueueTypeMap = new Dictionary<string, List<Queue>>();
            foreach (var queueGroup in queueGroups)
            {
                if (queueGroup.Queues is null)
                    continue;

                foreach (var queue in queueGroup.Queues)
                {
                    // Inactive queues are left out of this map but still appear in
                    // QueueGroupByQueueMap.
                    if (queue.IsActive && queue.TypeId != null)  // Если не обрабатывать null Queue.TypeId, случится ошибка при добавлении в словарь
                    {
                        if (!queuesByQueueTypeMap.TryGetValue(queue.TypeId, out var queues))
                        {
                            queues = new List<Queue>();
                            queuesByQueueTypeMap[queue.TypeId] = queues;
                        }

                        queues.Add(queue);
                    }
                }
            }

            return queuesByQueueTypeMap;
        }

        private static Dictionary<Queue, QueueGroup> BuildQueueGroupByQueueMap(List<QueueGroup> queueGroups)
        {
            // If a queue appears in several groups, the group processed last wins.
            var map = new Dictionary<Queue, QueueGroup>(Queue.Comparer);
            foreach (var queueGroup in queueGroups)
            {
                if (queueGroup.Queues is null)
                    continue;

                foreach (var queue in queueGroup.Queues)
                {
                    if (queue != null)
                        map[queue] = queueGroup;
                }
            }
            return map;
        }
    }
}
