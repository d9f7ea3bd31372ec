using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IOrderEventManager
{
    /// <summary>
    /// Ставит в очередь обработки событие изменения кухонного заказа.
    /// </summary>
    void Enqueue(EntityChangedEventArgs<IKitchenOrder> ctx);

    /// <summary>
    /// Ставит в очередь обработки событие изменения заказа.
    /// </summary>
    void Enqueue(EntityChangedEventArgs<IOrder> ctx);
}
