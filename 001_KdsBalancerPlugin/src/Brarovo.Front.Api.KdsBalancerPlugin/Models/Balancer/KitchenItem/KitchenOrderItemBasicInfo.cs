/*
 * Immutable snapshot of a kitchen order item: its id, name, cooking place and processing status.
 * Equality through IEquatable and through the nested comparer looks only at Id. So two snapshots
 * of the same item with different statuses count as equal in sets, dictionaries and Distinct.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem
{
    public sealed class KitchenOrderItemBasicInfo : IEquatable<KitchenOrderItemBasicInfo>
    {
        public Guid Id { get; }

        public string Name { get; }

        public Guid CookingPlace { get; }

        public KitchenOrderItemProcessingStatus ProcessingStatus { get; }

        public KitchenOrderItemBasicInfo(Guid id, Guid cookingPlace, KitchenOrderItemProcessingStatus processingStatus, string name)
        {
            Id = id;
            CookingPlace = cookingPlace;
            ProcessingStatus = processingStatus;
            Name = name;
        }

        public bool Equals(KitchenOrderItemBasicInfo other)
        {
            // Name, cooking place and status are ignored.
            return other != null && Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as KitchenOrderItemBasicInfo);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The hash depends only on Id, matching Equals. unchecked lets the addition wrap
                // instead of throwing on overflow.
                return 17 * 23 + Id.GetHashCode();
            }
        }

        public static readonly KitchenOrderItemBasicInfoComparer Comparer = new KitchenOrderItemBasicInfoComparer();

        public sealed class KitchenOrderItemBasicInfoComparer : IEqualityComparer<KitchenOrderItemBasicInfo>
        {
            public bool Equals(KitchenOrderItemBasicInfo first, KitchenOrderItemBasicInfo second)
            {
                // Unlike the instance Equals path, two nulls compare as unequal here.
                if (first == null || second == null)
                {
                    return false;
                }

                return first.Id == second.Id;
            }

            public int GetHashCode(KitchenOrderItemBasicInfo obj)
            {
                unchecked
                {
                    // This is the same hash as the instance override, so both equality paths group
                    // items identically.
                    return 17 * 23 + obj.Id.GetHashCode();
                }
            }
        }

        public override string ToString()
        {
            return $"Name: {Name}, ItemId: {Id}, CookingPlace: {CookingPlace}, Status: {ProcessingStatus}";
        }
    }
}
