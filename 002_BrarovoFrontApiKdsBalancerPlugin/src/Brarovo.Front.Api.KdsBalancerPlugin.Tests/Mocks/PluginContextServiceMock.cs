/*
 * Implements the plugin context service over one stored order and one stored kitchen order that a
 * test assigns, plus optional lists of group modifiers, tag groups and kitchen orders. Lookups,
 * status changes and external-data calls compare the requested id with the stored object's id (for
 * TryGetKitchenOrderByOrder, its BaseOrderId). On a mismatch, or when nothing is stored, they
 * quietly return null or do nothing. Status changes and external data are written straight onto
 * the stored mocks, so a test can inspect them afterwards. Most menu, subscription, printing and
 * session members just return loose Moq mocks or fixed values.
 */
using Moq;

using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Cheques;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.KdsBalancerPlugin.Extensions;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.UI;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;

internal sealed class PluginContextServiceMock : IPluginContextService
{
    /// <summary>
    /// The test storage directory.
    /// </summary>
    public const string TestStorageDirectory = "TestStorageDir";

    /// <summary>
    /// The external data key for testing.
    /// </summary>
    public const string ExternalDataKey = "Brarovo.Front.Api.KDSBalancePlugin.Data";

    /// <summary>
    /// The external data state key for testing.
    /// </summary>
    public const string ExternalDataStateKey = "Brarovo.Front.Api.KDSBalancePlugin.States";

    /// <summary>
    /// List of group modifiers.
    /// </summary>
    public List<IGroupModifier>? GroupModifiers { get; set; }

    /// <summary>
    /// List of product tag groups.
    /// </summary>
    public List<IProductTagGroup>? ProductTagGroups { get; set; }

    /// <summary>
    /// An order.
    /// </summary>
    public OrderMock? Order { get; set; }

    /// <summary>
    /// A kitchen order.
    /// </summary>
    public KitchenOrderMock? KitchenOrder { get; set; }

    /// <summary>
    /// Kitchen orders.
    /// </summary>
    public IList<IKitchenOrder> KitchenOrders { get; set; } = Array.Empty<IKitchenOrder>();

    /// <inheritdoc/>
    public IDisposable AddButtonToPluginsMenu(
        string caption,
        Action<(IViewManager ViewManager, IReceiptPrinter ReceiptPrinter)> callback)
    {
        // Mock.Of yields a loose mock, so disposing the handle does nothing. The callback is never
        // stored or invoked.
        return Mock.Of<IDisposable>();
    }

    /// <inheritdoc/>
    public IDisposable AddButtonToWindowsServiceMenu(
        string caption,
        Action<IViewManager> callback)
    {
        return Mock.Of<IDisposable>();
    }

    /// <inheritdoc/>
    public void AddOrUpdateKitchenOrderExternalData(Guid kitchenOrderId, string key, ExternalDataItem externalDataItem)
    {
        // A null KitchenOrder or a different id makes the write a silent no-op. A test expecting
        // external data must first store a KitchenOrderMock with the matching Id.
        if (KitchenOrder is null || KitchenOrder.Id != kitchenOrderId)
        {
            return;
        }

        KitchenOrder.UpdateExternalData(key, externalDataItem.Value);
    }

    /// <inheritdoc/>
    public void AddOrUpdateKitchenOrderExternalData(IKitchenOrder kitchenOrder, string key, ExternalDataItem externalDataItem)
    {
        // This works like the Guid overload but reads the id from the passed object. A different
        // object with the same Id still updates the stored mock.
        if (KitchenOrder is null || KitchenOrder.Id != kitchenOrder.Id)
        {
            return;
        }

        KitchenOrder.UpdateExternalData(key, externalDataItem.Value);
    }

    /// <inheritdoc/>
    public void ChangeKitchenOrderItemsProcessingStatus(
        Guid kitchenOrderId,
        IReadOnlyList<IKitchenOrderCookingItem> cookingItems,
        IReadOnlyList<IKitchenOrderModifierItem> separateModifiers,
        KitchenOrderItemProcessingStatus newStatus)
    {
        if (KitchenOrder is null || KitchenOrder.Id != kitchenOrderId)
        {
            return;
        }

        // Each item whose Id appears in cookingItems gets newStatus, found by a linear Any scan.
        // Matching items must be KitchenOrderProductItemMock instances, as the cast assumes that
        // type.
        foreach (var item in KitchenOrder.Items)
        {
            if (cookingItems.Any(i => i.Id == item.Id))
            {
                ((KitchenOrderProductItemMock)item).ProcessingStatus = newStatus;
            }
        }

        // Modifiers are reached only through product items. A modifier whose Id is in
        // separateModifiers gets newStatus and must be a KitchenOrderModifierItemMock for the
        // cast. Example: a product holds modifiers A and B and separateModifiers contains B; only
        // B changes.
        foreach (var item in KitchenOrder.Items.OfType<IKitchenOrderProductItem>())
        {
            foreach (var modifier in item.Modifiers)
            {
                if (separateModifiers.Any(i => i.Id == modifier.Id))
                {
                    ((KitchenOrderModifierItemMock)modifier).ProcessingStatus = newStatus;
                }
            }
        }
    }

    /// <inheritdoc/>
    public IEditSession CreateEditSession()
    {
        return Mock.Of<IEditSession>();
    }

    /// <inheritdoc/>
    public string GetDataStorageDirectoryPath()
    {
        // This is always the relative name TestStorageDir, so paths built from it resolve against
        // the current working directory.
        return TestStorageDirectory;
    }

    /// <inheritdoc/>
    public IObservable<string> GetExternalNotificationSubscription(string subscriptionName)
    {
        return Mock.Of<IObservable<string>>();
    }

    /// <inheritdoc/>
    public IReadOnlyList<IGroupModifier> GetGroupModifiers(IProduct product, IPriceCategory? priceCategory)
    {
        // Product and price category are ignored. When GroupModifiers is unset, an empty list is
        // returned instead of null.
        return GroupModifiers ?? new List<IGroupModifier>(0);
    }

    /// <inheritdoc/>
    public IHostTerminalSettings GetHostTerminalSettings()
    {
        return Mock.Of<IHostTerminalSettings>();
    }

    /// <inheritdoc/>
    public IKitchenOrder? GetKitchenOrderById(Guid kitchenOrderId)
    {
        // Returns the stored kitchen order only when its Id equals the argument, and null
        // otherwise, exactly like TryGetKitchenOrderById.
        if (KitchenOrder is null || KitchenOrder.Id != kitchenOrderId)
        {
            return null;
        }

        return KitchenOrder;
    }

    /// <inheritdoc/>
    public IKitchenOrder? TryGetKitchenOrderById(Guid kitchenOrderId)
    {
        if (KitchenOrder is null || KitchenOrder.Id != kitchenOrderId)
        {
            return null;
        }

        return KitchenOrder;
    }

    /// <inheritdoc/>
    public IReadOnlyCollection<IKitchenOrder> GetKitchenOrders(bool includeExternalData = false)
    {
        // Wraps KitchenOrders in a read-only view of the same list and ignores
        // includeExternalData. With the default empty array the result is empty.
        return new ReadOnlyCollection<IKitchenOrder>(KitchenOrders);
    }

    /// <inheritdoc/>
    public IOrder? GetOrderById(Guid orderId)
    {
        // Returns Order only for a matching Id and null otherwise. TryGetOrderById applies the
        // same rule.
        if (Order is null || Order.Id != orderId)
        {
            return null;
        }

        return Order;
    }

    public IReadOnlyList<IProductTagGroup> GetProductTagGroups()
    {
        // When the IsNullOrEmpty extension reports no groups, a shared empty array is returned
        // instead of the unset list.
        if (ProductTagGroups.IsNullOrEmpty())
        {
            return Array.Empty<IProductTagGroup>();
        }

        return ProductTagGroups;
    }

    /// <inheritdoc/>
    public IRestaurantSection GetRestaurantSectionById(Guid id)
    {
        // The id is ignored and a new loose mock is created on each call, so two calls give
        // different sections.
        return Mock.Of<IRestaurantSection>();
    }

    /// <inheritdoc/>
    public void InvokeExternalNotification(string subscriptionName, string notificationData)
    {
        // NOP
    }

    /// <inheritdoc/>
    public bool Print(IPrinterQueueRef printer, Document document, bool checkIsCompleted = false)
    {
        // Printing always reports success without using the printer or the document.
        return true;
    }

    /// <inheritdoc/>
    public IDisposable RegisterExternalOperation<TRequest, TResponse>(
        string serviceName,
        string operationName,
        Func<(TRequest Request, string TerminalCode, int TerminalNumber, Guid TerminalId), TResponse> callback,
        SerializationBinder? binder = null,
        ISurrogateSelector? surrogateSelector = null)
    {
        return Mock.Of<IDisposable>();
    }

    /// <inheritdoc/>
    public void SetKitchenOrderProcessingStatus(
        Guid kitchenOrderId,
        KitchenOrderProcessingStatus? newStatus = null)
    {
        // A null newStatus returns before the id check, leaving the stored status unchanged.
        if (!newStatus.HasValue)
        {
            return;
        }

        if (KitchenOrder is null || KitchenOrder.Id != kitchenOrderId)
        {
            return;
        }

        KitchenOrder.ProcessingStatus = newStatus.Value;
    }

    /// <inheritdoc/>
    public void SetKitchenOrderProcessingStatus(
        IKitchenOrder kitchenOrder,
        KitchenOrderProcessingStatus? newStatus = null)
    {
        if (!newStatus.HasValue)
        {
            return;
        }

        if (KitchenOrder is null || KitchenOrder.Id != kitchenOrder.Id)
        {
            return;
        }

        KitchenOrder.ProcessingStatus = newStatus.Value;
    }

    /// <inheritdoc/>
    public void Shutdown(string? reason = null)
    {
        // NOP
    }

    /// <inheritdoc/>
    public IDisposable SubscribeCashChequePrintingEvent(Func<Guid, ShortenedChequeExtensions?> subscribe)
    {
        return Mock.Of<IDisposable>();
    }

    /// <inheritdoc/>
    public IDisposable SubscribeKitchenOrderChangedEvent(IObserver<EntityChangedEventArgs<IKitchenOrder>> observer)
    {
        return Mock.Of<IDisposable>();
    }

    /// <inheritdoc/>
    public IDisposable SubscribeOrderChangedEvent(IObserver<EntityChangedEventArgs<IOrder>> observer)
    {
        return Mock.Of<IDisposable>();
    }

    /// <inheritdoc/>
    public IDisposable SubscribeToExternalNotification(string subscriptionName, Action<string> onNext)
    {
        // Push a single event for testing purposes.
        onNext("Alive");

        // By the time this handle is returned, the Alive notification has already been delivered
        // synchronously. A subscriber therefore sees one event during the subscribe call itself.
        return Mock.Of<IDisposable>();
    }

    /// <inheritdoc/>
    public IPrinterQueueRef TryGetDishPrinter(IRestaurantSection? section = null, bool checkIsConfigured = false)
    {
        return Mock.Of<IPrinterQueueRef>();
    }

    /// <inheritdoc/>
    public IKitchenOrder? TryGetKitchenOrderByOrder(IOrder baseOrder)
    {
        // Matches on BaseOrderId rather than Id: the stored kitchen order is returned when its
        // BaseOrderId equals baseOrder.Id.
        if (KitchenOrder is null || KitchenOrder.BaseOrderId != baseOrder.Id)
        {
            return null;
        }

        return KitchenOrder;
    }

    /// <inheritdoc/>
    public string? TryGetKitchenOrderExternalDataByKey(IKitchenOrder order, string key)
    {
        if (KitchenOrder is null || KitchenOrder.Id != order.Id)
        {
            return null;
        }

        // A key missing from ExternalData gives null, the same result as a missing or mismatched
        // kitchen order.
        if (!KitchenOrder.ExternalData.TryGetValue(key, out var dataItem))
        {
            return null;
        }

        return dataItem.Value;
    }

    /// <inheritdoc/>
    public string? TryGetKitchenOrderExternalDataByKey(Guid kitchenOrderId, string key)
    {
        if (KitchenOrder is null || KitchenOrder.Id != kitchenOrderId)
        {
            return null;
        }

        if (!KitchenOrder.ExternalData.TryGetValue(key, out var dataItem))
        {
            return null;
        }

        return dataItem.Value;
    }

    /// <inheritdoc/>
    public IOrder? TryGetOrderById(Guid orderId)
    {
        if (Order is null || Order.Id != orderId)
        {
            return null;
        }

        return Order;
    }

    /// <inheritdoc/>
    public IProductGroup? TryGetParent(IProduct product)
    {
        return Mock.Of<IProductGroup>();
    }

    public IReadOnlyList<IRestaurantSection> GetRestaurantSections()
    {
        // This is always a one-element list holding a fresh loose mock, whose members return
        // default values.
        return new List<IRestaurantSection> { new Mock<IRestaurantSection>().Object };
    }

    /// <inheritdoc/>
    public bool TryInvokeExternalNotification(string subscriptionName, string notificationData)
    {
        // Reports success without delivering anything.
        return true;
    }
}
