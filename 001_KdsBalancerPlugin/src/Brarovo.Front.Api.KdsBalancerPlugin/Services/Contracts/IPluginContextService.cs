/*
 * Host Front API calls the plugin makes: menu buttons, order and kitchen order lookup, external
 * data on kitchen orders, item and order processing statuses, external notifications, printing,
 * external operations, shutdown and change-event subscriptions. Lookups come in Get and TryGet
 * pairs. Members that return IDisposable hand back a handle for the registration or subscription
 * they create.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Cheques;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IPluginContextService
{
    IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager ViewManager, IReceiptPrinter ReceiptPrinter)> callback);

    IDisposable AddButtonToWindowsServiceMenu(string caption, Action<IViewManager> callback);

    void AddOrUpdateKitchenOrderExternalData(Guid kitchenOrderId, string key, ExternalDataItem externalDataItem);

    void AddOrUpdateKitchenOrderExternalData(IKitchenOrder kitchenOrder, string key, ExternalDataItem externalDataItem);

    void ChangeKitchenOrderItemsProcessingStatus(
        Guid kitchenOrderId,
        IReadOnlyList<IKitchenOrderCookingItem> cookingItems,
        IReadOnlyList<IKitchenOrderModifierItem> separateModifiers,
        KitchenOrderItemProcessingStatus newStatus);

    IEditSession CreateEditSession();

    string GetDataStorageDirectoryPath();

    /// <summary>
    /// Returns the observable itself; SubscribeToExternalNotification subscribes a callback in one
    /// step instead.
    /// </summary>
    IObservable<string> GetExternalNotificationSubscription(string subscriptionName);

    IReadOnlyList<IGroupModifier> GetGroupModifiers(IProduct product, IPriceCategory priceCategory);

    IHostTerminalSettings GetHostTerminalSettings();

    IKitchenOrder GetKitchenOrderById(Guid kitchenOrderId);

    /// <summary>
    /// TryGet forms are used where an entity may be gone: OrderFilter aborts the event when
    /// TryGetKitchenOrderById or TryGetOrderById returns null.
    /// </summary>
    IKitchenOrder TryGetKitchenOrderById(Guid kitchenOrderId);

    IKitchenOrder TryGetKitchenOrderByOrder(IOrder baseOrder);

    IReadOnlyCollection<IKitchenOrder> GetKitchenOrders(bool includeExternalData = false);

    IOrder GetOrderById(Guid orderId);

    IOrder TryGetOrderById(Guid orderId);

    IReadOnlyList<IProductTagGroup> GetProductTagGroups();

    IReadOnlyList<IRestaurantSection> GetRestaurantSections();

    IRestaurantSection GetRestaurantSectionById(Guid id);

    /// <summary>
    /// In PluginContextService an unregistered name is ignored without error, while
    /// TryInvokeExternalNotification reports that case, and any exception, as false.
    /// </summary>
    void InvokeExternalNotification(string subscriptionName, string notificationData);

    bool TryInvokeExternalNotification(string subscriptionName, string notificationData);

    bool Print(IPrinterQueueRef printer, Document document, bool ignoreNoItemsToPrint = false);

    IPrinterQueueRef TryGetDishPrinter(IRestaurantSection section = null, bool secondPrint = false);

    IDisposable RegisterExternalOperation<TRequest, TResponse>(
        string serviceName,
        string operationName,
        Func<(TRequest Request, string TerminalCode, int TerminalNumber, Guid TerminalId), TResponse> callback,
        SerializationBinder binder = null,
        ISurrogateSelector surrogateSelector = null);

    void SetKitchenOrderProcessingStatus(Guid kitchenOrderId, KitchenOrderProcessingStatus? newStatus = null);

    void SetKitchenOrderProcessingStatus(IKitchenOrder kitchenOrder, KitchenOrderProcessingStatus? newStatus = null);

    void Shutdown(string reason = null);

    /// <summary>
    /// PluginContextService throws NotSupportedException here, so callers of that implementation
    /// cannot subscribe.
    /// </summary>
    IDisposable SubscribeCashChequePrintingEvent(Func<Guid, ShortenedChequeExtensions> subscribe);

    IDisposable SubscribeKitchenOrderChangedEvent(IObserver<EntityChangedEventArgs<IKitchenOrder>> observer);

    IDisposable SubscribeOrderChangedEvent(IObserver<EntityChangedEventArgs<IOrder>> observer);

    IDisposable SubscribeToExternalNotification(string subscriptionName, Action<string> onNext);

    /// <summary>
    /// Two overloads look up external data by key, one for an entity and one for an id, and return
    /// it as a string.
    /// </summary>
    string TryGetKitchenOrderExternalDataByKey(IKitchenOrder order, string key);

    string TryGetKitchenOrderExternalDataByKey(Guid kitchenOrderId, string key);

    IProductGroup TryGetParent(IProduct product);
}
