/*
 * Holds the queue picked for each queue type in one balancing pass.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Context
{
    public sealed class QueueContext
    {
        public IReadOnlyCollection<QueueByQueueType> QueuesByQueueTypes { get; }

        public QueueContext(IReadOnlyCollection<QueueByQueueType> queuesByQueueTypes)
        {
            QueuesByQueueTypes = queuesByQueueTypes;
        }

        /// <summary>
        /// One shared instance over an empty array covers the case with no queues.
        /// </summary>
        public static readonly QueueContext Empty = new QueueContext(Array.Empty<QueueByQueueType>());
    }
}
