// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.RemotingHelpers;
using Brarovo.Front.Host.Entities;

namespace Brarovo.Front.Host
{
    /// <summary>
    /// The members of Front's IOperationServiceInternal that the plug-in calls, with the same signatures.
    /// OperationProxy dispatches to them by name; 003's OperationServiceFacade sits in front.
    /// </summary>
    internal sealed class FrontOperations
    {
        /// <summary>The module id Front gives the one plug-in it runs.</summary>
        public const int PluginModuleId = 1;

        /// <summary>What a KDS terminal calling an external operation is named.</summary>
        public const string KdsTerminalName = "KDS";

        private readonly object sync = new object();
        private readonly FrontStore store;
        private readonly World world;
        private readonly ILog log;
        private readonly List<(string ServiceName, string OperationName, RemotableFunc<(byte[] request, string terminalName, int pluginModuleId, Guid clientId), byte[]> Callback)> externalOperations =
            new List<(string, string, RemotableFunc<(byte[], string, int, Guid), byte[]>)>();
        private readonly Dictionary<string, Subject<string>> externalNotifications = new Dictionary<string, Subject<string>>();
        private readonly List<(string Name, string Data)> notificationsSent = new List<(string, string)>();
        private readonly List<(string Printer, string Markup)> printed = new List<(string, string)>();

        public FrontOperations(FrontStore store, World world, ILog log)
        {
            this.store = store;
            this.world = world;
            this.log = log;
        }

        public List<(string ServiceName, string OperationName)> GetRegisteredOperations()
        {
            lock (sync)
            {
                return externalOperations.Select(o => (o.ServiceName, o.OperationName)).ToList();
            }
        }

        public List<(string Name, string Data)> GetNotificationsSent()
        {
            lock (sync)
            {
                return notificationsSent.ToList();
            }
        }

        public List<(string Printer, string Markup)> GetPrinted()
        {
            lock (sync)
            {
                return printed.ToList();
            }
        }

        public IKitchenOrder TryGetKitchenOrderById(Guid id)
        {
            return store.TryGetKitchenOrder(id);
        }

        public IKitchenOrder GetKitchenOrderById(Guid id)
        {
            return store.TryGetKitchenOrder(id) ?? throw new InvalidOperationException($"No kitchen order {id}.");
        }

        public IKitchenOrder TryGetKitchenOrderByOrder(IOrder baseOrder)
        {
            return store.TryGetKitchenOrderByOrderId(baseOrder.Id);
        }

        public IReadOnlyCollection<IKitchenOrder> GetKitchenOrders(bool includeExternalData)
        {
            return store.GetKitchenOrders()
                .Select(k => includeExternalData ? k : WithoutExternalData(k))
                .ToList();
        }

        public IOrder TryGetOrderById(Guid id)
        {
            return store.TryGetOrder(id);
        }

        public IOrder GetOrderById(Guid id)
        {
            return store.TryGetOrder(id) ?? throw new InvalidOperationException($"No order {id}.");
        }

        public void SetKitchenOrderProcessingStatus(IKitchenOrder order, KitchenOrderProcessingStatus? newStatus)
        {
            SetKitchenOrderProcessingStatus(order.Id, newStatus);
        }

        /// <summary>Sets the status; null sets it back to Idle.</summary>
        public void SetKitchenOrderProcessingStatus(Guid kitchenOrderId, KitchenOrderProcessingStatus? newStatus)
        {
            store.ChangeKitchenOrder(kitchenOrderId, k => k.ProcessingStatus = newStatus ?? KitchenOrderProcessingStatus.Idle);
        }

        public bool ChangeKitchenOrderItemsProcessingStatus(IKitchenOrder order, IReadOnlyList<IKitchenOrderCookingItem> cookingItems,
            IReadOnlyList<IKitchenOrderModifierItem> separateModifiers, KitchenOrderItemProcessingStatus newStatus)
        {
            return ChangeKitchenOrderItemsProcessingStatus(order.Id, cookingItems, separateModifiers, newStatus);
        }

        public bool ChangeKitchenOrderItemsProcessingStatus(Guid kitchenOrderId, IReadOnlyList<IKitchenOrderCookingItem> cookingItems,
            IReadOnlyList<IKitchenOrderModifierItem> separateModifiers, KitchenOrderItemProcessingStatus newStatus)
        {
            var itemIds = cookingItems.Select(i => i.Id).ToHashSet();
            var modifierIds = separateModifiers.Select(m => m.Id).ToHashSet();
            store.ChangeKitchenOrder(kitchenOrderId, k =>
            {
                foreach (var item in k.Items.Where(i => itemIds.Contains(i.Id)))
                {
                    item.ProcessingStatus = newStatus;
                }

                foreach (var modifier in k.Items.SelectMany(i => i.Modifiers).Where(m => modifierIds.Contains(m.Id)))
                {
                    modifier.ProcessingStatus = newStatus;
                }
            });
            return true;
        }

        public IEditSession CreateEditSession()
        {
            return new EditSession();
        }

        public void AddOrUpdateKitchenOrderExternalData(IKitchenOrder order, string key, ExternalDataItem externalDataItem)
        {
            AddOrUpdateKitchenOrderExternalData(order.Id, key, externalDataItem);
        }

        public void AddOrUpdateKitchenOrderExternalData(Guid kitchenOrderId, string key, ExternalDataItem externalDataItem)
        {
            store.ChangeKitchenOrder(kitchenOrderId, k => k.ExternalData[key] = externalDataItem, notify: false);
        }

        public string TryGetKitchenOrderExternalDataByKey(IKitchenOrder order, string key)
        {
            return TryGetKitchenOrderExternalDataByKey(order.Id, key);
        }

        public string TryGetKitchenOrderExternalDataByKey(Guid kitchenOrderId, string key)
        {
            return store.TryGetKitchenOrder(kitchenOrderId)?.ExternalData.GetValueOrDefault(key)?.Value;
        }

        public IObservable<string> GetExternalNotificationSubscription(string subscriptionName)
        {
            lock (sync)
            {
                if (!externalNotifications.TryGetValue(subscriptionName, out var subject))
                {
                    subject = new Subject<string>();
                    externalNotifications.Add(subscriptionName, subject);
                }

                return subject;
            }
        }

        public void InvokeExternalNotification(string subscriptionName, string notificationData)
        {
            Subject<string> subject;
            lock (sync)
            {
                notificationsSent.Add((subscriptionName, notificationData));
                subject = externalNotifications.GetValueOrDefault(subscriptionName);
            }

            subject?.OnNext(notificationData);
        }

        /// <summary>The notifications named in front.json (those KDS terminals listen to) and those subscribed to.</summary>
        public IReadOnlyList<string> GetAllExternalNotificationsNames()
        {
            lock (sync)
            {
                return world.ExternalNotifications.Union(externalNotifications.Keys).ToList();
            }
        }

        public IPrinterQueueRef TryGetDishPrinter(IRestaurantSection section, bool checkIsConfigured)
        {
            return world.Sections.FirstOrDefault(s => s.Id == section?.Id)?.Printer;
        }

        public bool Print(IPrinterQueueRef printer, Document document, bool checkIsCompleted)
        {
            var printerName = (printer as PrinterQueueRef)?.Name ?? printer.Id.ToString();
            lock (sync)
            {
                printed.Add((printerName, document.Markup?.ToString()));
            }

            log.Info($"Front: printed a document on {printerName}.");
            return true;
        }

        public IReadOnlyList<IProductTagGroup> GetProductTagGroups()
        {
            return world.TagGroups;
        }

        public IReadOnlyList<IRestaurantSection> GetRestaurantSections()
        {
            return world.Sections;
        }

        public IRestaurantSection GetRestaurantSectionById(Guid id)
        {
            return world.Sections.FirstOrDefault(s => s.Id == id) ?? throw new InvalidOperationException($"No restaurant section {id}.");
        }

        public IDisposable RegisterExternalOperation(string serviceName, string operationName,
            RemotableFunc<(byte[] request, string terminalName, int pluginModuleId, Guid clientId), byte[]> callbackWrapper)
        {
            var operation = (serviceName, operationName, callbackWrapper);
            lock (sync)
            {
                externalOperations.Add(operation);
            }

            log.Info($"Front: external operation {serviceName}/{operationName} registered.");
            return Disposable.Create(() =>
            {
                lock (sync)
                {
                    externalOperations.Remove(operation);
                }
            });
        }

        public byte[] CallExternalOperation(int pluginModuleId, string serviceName, string operationName, byte[] rawRequest, ITerminal terminal)
        {
            RemotableFunc<(byte[] request, string terminalName, int pluginModuleId, Guid clientId), byte[]> callback;
            lock (sync)
            {
                callback = externalOperations
                    .FirstOrDefault(o => pluginModuleId == PluginModuleId && o.ServiceName == serviceName && o.OperationName == operationName)
                    .Callback;
            }

            if (callback == null)
            {
                throw new InvalidOperationException($"No external operation {serviceName}/{operationName} in module {pluginModuleId}.");
            }

            return callback.Invoke((rawRequest, KdsTerminalName, pluginModuleId, Guid.Empty));
        }

        private static KitchenOrder WithoutExternalData(KitchenOrder kitchenOrder)
        {
            var copy = kitchenOrder.Copy();
            copy.ExternalData.Clear();
            return copy;
        }
    }
}
