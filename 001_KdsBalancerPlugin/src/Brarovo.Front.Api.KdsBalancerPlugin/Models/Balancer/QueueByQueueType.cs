/*
 * Pairs one queue, with its group code, with the queue type it was picked for, and supplies a
 * comparer so the same queue under the same type counts once in sets and dictionaries.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Queue = Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Queue;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer
{
    public sealed class QueueByQueueType
    {
        public string QueueTypeId { get; }
        public int QueueTypeCode { get; }
        public QueueData QueueData { get; }

        public QueueByQueueType(string queueTypeId, QueueData queueData, int queueTypeCode)
        {
            QueueTypeId = queueTypeId;
            QueueData = queueData;
            QueueTypeCode = queueTypeCode;
        }

        public override string ToString() => $"QueueType: {QueueTypeCode}, Queue: {QueueData}";

        public static readonly QueueByQueueTypeComparer Comparer = new QueueByQueueTypeComparer();

        public sealed class QueueByQueueTypeComparer : IEqualityComparer<QueueByQueueType>
        {
            /// <summary>
            /// Equal when the type ids match ignoring case and the queue codes match; a null on
            /// either side, even both, gives false. Example: ("grill", code 3) equals ("GRILL",
            /// code 3) but not ("grill", code 4).
            /// </summary>
            public bool Equals(QueueByQueueType first, QueueByQueueType second)
            {
                if (first == null || second == null)
                    return false;

                var firstQueueTypeId = first.QueueTypeId;
                var secondQueueTypeId = second.QueueTypeId;

                if (!string.Equals(firstQueueTypeId, secondQueueTypeId, StringComparison.OrdinalIgnoreCase))
                    return false;

                var firstQueueCode = first.QueueData.Queue.Code;
                var secondQueueCode = second.QueueData.Queue.Code;

                return firstQueueCode == secondQueueCode;
            }

            /// <summary>
            /// Mixes the case-insensitive type id hash with the queue code hash using the 17/23
            /// pattern, unchecked so overflow wraps; it reads the same fields as Equals, so equal
            /// items hash alike.
            /// </summary>
            public int GetHashCode(QueueByQueueType obj) => unchecked((17 * 23 + StringComparer.OrdinalIgnoreCase.GetHashCode(obj.QueueTypeId)) * 23 + obj.QueueData.Queue.Code.GetHashCode());
        }
    }
}
