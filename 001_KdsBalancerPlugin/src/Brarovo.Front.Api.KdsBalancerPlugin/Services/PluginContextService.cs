/*
 * Forwards each IPluginContextService call to the host's static PluginContext services. Operations
 * handles most calls, Integration gives the data storage path, Notifications gives the kitchen
 * order and order change streams, and PluginContext itself handles Shutdown. Most members add no
 * logic of their own. The exceptions are the two notification invokers, which first check the name
 * against the registered notification names; SubscribeToExternalNotification, which subscribes on
 * the caller's behalf; and the cheque printing subscription, which throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services;

/// <summary>
/// Обращения плагина к Front через сервисы <see cref="PluginContext"/>.
/// </summary>
internal sealed class PluginContextService : IPluginContextService
{
    /// <summary>
    /// These three are assigned once, when the type initializes, and shared by every instance;
    /// nothing in this class reassigns them.
    /// </summary>
    private static IOperationService Operations = PluginContext.Operations;
    private static IPluginIntegrationService Integration = PluginContext.Integration;
    private static INotificationService Notifications = PluginContext.Notifications;

    /// <summary>
    /// The callback gets the view manager and receipt printer as one named tuple, matching the host
    /// signature.
    /// </summary>
    public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager ViewManager, IReceiptPrinter ReceiptPrinter)> callback)
        => Operations.AddButtonToPluginsMenu(caption, callback);

    public IDisposable AddButtonToWindowsServiceMenu(string caption, Action<IViewManager> callback)
        => Operations.AddButtonToWindowsServiceMenu(caption, callback);

    /// <summary>
    /// The id and entity overloads map one to one onto the matching host overloads; the same holds
    /// for the status and external data lookup pairs below.
    /// </summary>
    public void AddOrUpdateKitchenOrderExternalData(Guid kitchenOrderId, string key, ExternalDataItem externalDataItem)
        => Operations.AddOrUpdateKitchenOrderExternalData(kitchenOrderId, key, externalDataItem);

    public void AddOrUpdateKitchenOrderExternalData(IKitchenOrder kitchenOrder, string key, ExternalDataItem externalDataItem)
        => Operations.AddOrUpdateKitchenOrderExternalData(kitchenOrder, key, externalDataItem);

    public void ChangeKitchenOrderItemsProcessingStatus(
        Guid kitchenOrderId,
        IReadOnlyList<IKitchenOrderCookingItem> cookingItems,
        IReadOnlyList<IKitchenOrderModifierItem> separateModifiers,
        KitchenOrderItemProcessingStatus newStatus)
        => Operations.ChangeKitchenOrderItemsProcessingStatus(kitchenOrderId, cookingItems, separateModifiers, newStatus);

    public IEditSession CreateEditSession() => Operations.CreateEditSession();

    public string GetDataStorageDirectoryPath() => Integration.GetDataStorageDirectoryPath();

    public IObservable<string> GetExternalNotificationSubscription(string subscriptionName)
        => Operations.GetExternalNotificationSubscription(subscriptionName);

    public IReadOnlyList<IGroupModifier> GetGroupModifiers(IProduct product, IPriceCategory priceCategory)
        => Operations.GetGroupModifiers(product, priceCategory);

    public IHostTerminalSettings GetHostTerminalSettings() => Operations.GetHostTerminalSettings();

    public IKitchenOrder GetKitchenOrderById(Guid kitchenOrderId) => Operations.GetKitchenOrderById(kitchenOrderId);

    public IKitchenOrder TryGetKitchenOrderById(Guid kitchenOrderId) => Operations.TryGetKitchenOrderById(kitchenOrderId);

    public IKitchenOrder TryGetKitchenOrderByOrder(IOrder baseOrder) => Operations.TryGetKitchenOrderByOrder(baseOrder);

    public IReadOnlyCollection<IKitchenOrder> GetKitchenOrders(bool includeExternalData = false)
        => Operations.GetKitchenOrders(includeExternalData);

    public IOrder GetOrderById(Guid orderId) => Operations.GetOrderById(orderId);

    public IOrder TryGetOrderById(Guid orderId) => Operations.TryGetOrderById(orderId);

    public IReadOnlyList<IProductTagGroup> GetProductTagGroups() => Operations.GetProductTagGroups();

    public IReadOnlyList<IRestaurantSection> GetRestaurantSections() => Operations.GetRestaurantSections();

    public IRestaurantSection GetRestaurantSectionById(Guid id) => Operations.GetRestaurantSectionById(id);

    /// <summary>
    /// An unregistered name is ignored without error, while exceptions from the name lookup or from
    /// the invocation reach the caller.
    /// </summary>
    public void InvokeExternalNotification(string subscriptionName, string notificationData)
    {
        // The list of registered names is fetched anew on every call and searched with Contains.
        if (Operations.GetAllExternalNotificationsNames().Contains(subscriptionName))
        {
            Operations.InvokeExternalNotification(subscriptionName, notificationData);
        }
    }

    /// <summary>
    /// Returns false for an unregistered name and for any exception from the lookup or the
    /// invocation, which is swallowed without logging; true means InvokeExternalNotification
    /// returned normally.
    /// </summary>
    public bool TryInvokeExternalNotification(string subscriptionName, string notificationData)
    {
        try
        {
            if (!Operations.GetAllExternalNotificationsNames().Contains(subscriptionName))
            {
                return false;
            }

            Operations.InvokeExternalNotification(subscriptionName, notificationData);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// ignoreNoItemsToPrint defaults to false, and the host's bool result is returned unchanged.
    /// </summary>
    public bool Print(IPrinterQueueRef printer, Document document, bool ignoreNoItemsToPrint = false)
        => Operations.Print(printer, document, ignoreNoItemsToPrint);

    public IPrinterQueueRef TryGetDishPrinter(IRestaurantSection section = null, bool secondPrint = false)
        => Operations.TryGetDishPrinter(section, secondPrint);

    /// <summary>
    /// TRequest and TResponse are inferred from callback, so the host registers the same types;
    /// binder and surrogateSelector are passed through and default to null.
    /// </summary>
    public IDisposable RegisterExternalOperation<TRequest, TResponse>(
        string serviceName,
        string operationName,
        Func<(TRequest Request, string TerminalCode, int TerminalNumber, Guid TerminalId), TResponse> callback,
        SerializationBinder binder = null,
        ISurrogateSelector surrogateSelector = null)
        => Operations.RegisterExternalOperation(serviceName, operationName, callback, binder, surrogateSelector);

    public void SetKitchenOrderProcessingStatus(Guid kitchenOrderId, KitchenOrderProcessingStatus? newStatus = null)
        => Operations.SetKitchenOrderProcessingStatus(kitchenOrderId, newStatus);

    public void SetKitchenOrderProcessingStatus(IKitchenOrder kitchenOrder, KitchenOrderProcessingStatus? newStatus = null)
        => Operations.SetKitchenOrderProcessingStatus(kitchenOrder, newStatus);

    /// <summary>
    /// Shutdown goes to PluginContext itself rather than to one of the captured services.
    /// </summary>
    public void Shutdown(string reason = null) => PluginContext.Shutdown(reason);

    /// <remarks>
    /// Событие печати кассового чека не входит в SDK, доступный плагину.
    /// </remarks>
    public IDisposable SubscribeCashChequePrintingEvent(Func<Guid, ShortenedChequeExtensions> subscribe)
        => throw new NotSupportedException();

    /// <summary>
    /// The observer is subscribed straight to the host stream, and the returned handle is the
    /// host's own subscription.
    /// </summary>
    public IDisposable SubscribeKitchenOrderChangedEvent(IObserver<EntityChangedEventArgs<IKitchenOrder>> observer)
        => Notifications.KitchenOrderChanged.Subscribe(observer);

    public IDisposable SubscribeOrderChangedEvent(IObserver<EntityChangedEventArgs<IOrder>> observer)
        => Notifications.OrderChanged.Subscribe(observer);

    /// <summary>
    /// Unlike GetExternalNotificationSubscription, which returns the observable, this subscribes
    /// onNext at once and returns only the subscription handle.
    /// </summary>
    public IDisposable SubscribeToExternalNotification(string subscriptionName, Action<string> onNext)
        => Operations.GetExternalNotificationSubscription(subscriptionName).Subscribe(onNext);

    public string TryGetKitchenOrderExternalDataByKey(IKitchenOrder order, string key)
        => Operations.TryGetKitchenOrderExternalDataByKey(order, key);

    public string TryGetKitchenOrderExternalDataByKey(Guid kitchenOrderId, string key)
        => Operations.TryGetKitchenOrderExternalDataByKey(kitchenOrderId, key);

    /// <summary>
    /// Maps to the host's TryGetParentByProduct.
    /// </summary>
    public IProductGroup TryGetParent(IProduct product) => Operations.TryGetParentByProduct(product);
}
