/*
 * Queue description with a code, type reference, activity flag and restricted production places.
 * Comparer treats queues with the same Id as equal, ignoring case.
 */
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;

public sealed class Queue
{
    public string Id { get; set; }

    public string Name { get; set; }

    public int Code { get; set; }

    public string TypeId { get; set; }

    public bool IsActive { get; set; }

    public List<Guid> RestrictedProductionPlaces { get; set; }

    public override string ToString() => $"Code: {Code}, Name: {Name}";

    public static readonly QueueComparer Comparer = new QueueComparer();

    public sealed class QueueComparer : IEqualityComparer<Queue>
    {
        /// <summary>
        /// A null on either side compares unequal; otherwise only Id is compared, so "Q1" and "q1"
        /// are equal.
        /// </summary>
        public bool Equals(Queue first, Queue second)
        {
            if (first == null || second == null)
                return false;

            return string.Equals(first.Id, second.Id, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A null Id hashes like an empty string, which keeps the hash consistent with the
        /// case-insensitive Equals.
        /// </summary>
        public int GetHashCode(Queue obj) => StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Id ?? string.Empty);
    }
}
