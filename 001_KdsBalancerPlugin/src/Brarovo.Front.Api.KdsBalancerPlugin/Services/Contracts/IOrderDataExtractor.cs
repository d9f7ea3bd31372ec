using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IOrderDataExtractor
{
    /// <summary>
    /// Извлекает данные заказа и сохраняет их изменения.
    /// </summary>
    (EventContext, BumpContext, OrderContext) ExtractOrderData(EventContext eventContext, BumpContext bumpContext);

    /// <summary>
    /// Возвращает сохраненные данные о кухонном заказе.
    /// </summary>
    Order GetOrderData(IKitchenOrder kitchenOrder);

    /// <summary>
    /// Обновляет признак skipCar в данных о заказе.
    /// </summary>
    void UpdateSkipCarValue(Order orderData, string logPrefix);
}
