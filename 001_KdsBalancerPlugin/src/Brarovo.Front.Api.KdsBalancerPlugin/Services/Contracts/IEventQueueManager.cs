using System;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IEventQueueManager<T>
{
    void Enqueue(T item);

    /// <summary>
    /// Возвращает true, если в очереди кухонного заказа нет необработанных событий.
    /// </summary>
    bool IsQueueEmpty(Guid kitchenOrderId);

    /// <summary>
    /// Возвращает true, если очередь кухонного заказа удалена (или не создавалась).
    /// </summary>
    bool IsQueueRemoved(Guid kitchenOrderId);
}
