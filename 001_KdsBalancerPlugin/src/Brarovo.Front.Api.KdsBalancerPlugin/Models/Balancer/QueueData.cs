/*
 * Wraps a queue with the code of the group it came from and compares instances by queue id alone.
 */
using System;
using System.Collections.Generic;
using Queue = Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Queue;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer
{
    public sealed class QueueData
    {
        public Queue Queue { get; }
        public int QueueGroupCode { get; }

        public QueueData(Queue queue, int queueGroupCode)
        {
            Queue = queue;
            QueueGroupCode = queueGroupCode;
        }

        public override string ToString() => $"[ {Queue} ]";

        public static readonly QueueDataComparer Comparer = new QueueDataComparer();

        public sealed class QueueDataComparer : IEqualityComparer<QueueData>
        {
            /// <summary>
            /// QueueGroupCode is ignored, so one queue id seen through two groups counts as one;
            /// ids match ignoring case, and any null argument gives false.
            /// </summary>
            public bool Equals(QueueData first, QueueData second)
            {
                if (first == null || second == null)
                    return false;

                return string.Equals(first.Queue.Id, second.Queue.Id, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Hashes the id with the same case-insensitive comparer as Equals, keeping the two
            /// consistent.
            /// </summary>
            public int GetHashCode(QueueData obj) => unchecked(17 * 23 + StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Queue.Id));
        }
    }
}
