/*
 * Counts how many of the given queue entries share each queue code; for example, codes 10, 10 and
 * 20 map 10 to 2 and 20 to 1.
 */
using System.Collections.Generic;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services.Balancer_Tests;

internal sealed class TestQueueLoadResult : Models.Balancer.QueueLoadResult.IQueueLoadResult {
    public Dictionary<int, int> QueueLoadByCode { get; }

    public TestQueueLoadResult(IReadOnlyCollection<QueueByQueueType> queues) {
        QueueLoadByCode = new Dictionary<int, int>();
        foreach (var queue in queues) {
            var code = queue.QueueData.Queue.Code;
            // The first occurrence of a code starts at 1; each later one adds one to the stored
            // count.
            if (QueueLoadByCode.TryGetValue(code, out var current)) {
                QueueLoadByCode[code] = current + 1;
            } else {
                QueueLoadByCode[code] = 1;
            }
        }
    }
}
