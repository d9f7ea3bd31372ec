/*
 * Prints kitchen labels for orders passing through the balancer and returns the order's contexts
 * unchanged. A bump from the configured expo terminal prints one pick list for the whole order.
 * Any other event prints grill slips, one per product item, when the order is routed to a
 * configured spec-grill terminal. Terminal and printer settings come from a cache that is refilled
 * under a write lock when configuration changes, while PrintOrder builds a snapshot from it under
 * a read lock. Output to one printer is serialized by a per-printer lock, and each printed item's
 * hash is stored so an unchanged item is not printed again for that terminal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Printing;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Constants;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services
{
    internal sealed class PrintService : IPrintService, IDisposable
    {
        /// <summary>
        /// Guards _printerServiceCache: OnConfigurationChanged holds the write lock while FillCache
        /// runs, and PrintOrder holds the read lock only while it builds its snapshot.
        /// </summary>
        private readonly ReaderWriterLockSlim _configLock;
        /// <summary>
        /// One monitor object per printer id, created on first use and never removed, so documents
        /// sent to the same printer do not interleave while different printers can print at the
        /// same time.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, object> _lockObjectByPrinterId = new ConcurrentDictionary<Guid, object>();
        private readonly IConfigurationManager _configurationManager;
        private readonly IPrintDocumentGenerator _printDocumentGenerator;
        private readonly IPluginLogger _logger;
        private readonly IPluginContextService _pluginContextService;
        private readonly IExternalDataManager _externalDataManager;
        private readonly IHashService _hashService;
        private readonly IGaugeMetric _printTimeAverageMs;
        private readonly IOrderItemSlipRepository _printedItemRepository;
        /// <summary>
        /// Ids of items already seen with Deleted set; PrepeareProductItemsToPrint skips these ids
        /// on every later event.
        /// </summary>
        private readonly ConcurrentBag<Guid> _deletedItems = new ConcurrentBag<Guid>();
        private PrinterServiceCache _printerServiceCache;

        /// <summary>
        /// The lock is created before the handler is subscribed, because OnConfigurationChanged
        /// enters _configLock as soon as it runs.
        /// </summary>
        public PrintService(
            IPrintDocumentGenerator printDocumentGenerator,
            IPluginLogger logger,
            IPluginContextService pluginContextService,
            IExternalDataManager externalDataManager,
            IHashService hashService,
            IMetricProvider metricProvider,
            IOrderItemSlipRepository printedItemRepository,
            IConfigurationManager configurationManager)
        {
            CheckThat.IsNotNull(printDocumentGenerator, nameof(printDocumentGenerator));
            CheckThat.IsNotNull(logger, nameof(logger));
            CheckThat.IsNotNull(pluginContextService, nameof(pluginContextService));
            CheckThat.IsNotNull(externalDataManager, nameof(externalDataManager));
            CheckThat.IsNotNull(hashService, nameof(hashService));
            CheckThat.IsNotNull(metricProvider, nameof(metricProvider));
            CheckThat.IsNotNull(printedItemRepository, nameof(printedItemRepository));
            CheckThat.IsNotNull(configurationManager, nameof(configurationManager));

            _printDocumentGenerator = printDocumentGenerator;
            _logger = logger;
            _pluginContextService = pluginContextService;
            _externalDataManager = externalDataManager;
            _hashService = hashService;
            _printTimeAverageMs = metricProvider.GetGauge(BusinessMetricName.PrintTimeAverageMs);
            _printedItemRepository = printedItemRepository;
            _configurationManager = configurationManager;
            var configuration = _configurationManager.GetConfiguration();
            _printerServiceCache = new PrinterServiceCache(pluginContextService, configuration);
            _configLock = new ReaderWriterLockSlim();
            _configurationManager.ConfigurationChanged += OnConfigurationChanged;
        }

        /// <summary>
        /// Returns all five contexts exactly as received; the only effect is printing. A non-null
        /// bumpContext selects the pick-list path, otherwise the grill-slip path is taken, and each
        /// path returns early without printing when no terminal or printer is found.
        /// </summary>
        public (OrderContext, QueueContext, TerminalRoutingContext, BumpContext, EventContext)
            PrintOrder(EventContext eventContext, BumpContext bumpContext, OrderContext orderContext,
                QueueContext queueContext, TerminalRoutingContext terminalRoutingContext)
        {
            var correlationId = eventContext.CorrelationId;
            _configLock.EnterReadLock();
            PrinterServiceCacheSnapshot cacheSnapshot;

            try
            {
                // Only the snapshot construction is done under the read lock, so printing below
                // never holds _configLock and never delays a configuration update.
                cacheSnapshot = new PrinterServiceCacheSnapshot(_printerServiceCache);
            }
            finally
            {
                _configLock.ExitReadLock();
            }

            if (bumpContext != null)
            {
                // The terminal codes are compared case-insensitively, so a bump from any terminal
                // other than the expo terminal prints nothing.
                if (!string.Equals(bumpContext.TerminalCode, cacheSnapshot.ExpoTerminal?.Code, StringComparison.OrdinalIgnoreCase))
                {
                    return (orderContext, queueContext, terminalRoutingContext, bumpContext, eventContext);
                }

                var expoTerminalPrinter = GetTerminalPrinter(cacheSnapshot.ExpoTerminal, cacheSnapshot);
                if (expoTerminalPrinter == null)
                {
                    LogFormatted("Ошибка печати: устройство печати не определено. " +
                                 $"Заказ с идентификатором: {orderContext.KitchenOrderId}", nameof(PrintOrder),
                        correlationId, eventContext.KitchenOrder.Id, LogLevel.Error);
                    return (orderContext, queueContext, terminalRoutingContext, bumpContext, eventContext);
                }

                LogFormatted($"Принтер [{expoTerminalPrinter.Id}] был выбран для терминала [{cacheSnapshot.ExpoTerminal.Id}]", nameof(PrintOrder),
                    correlationId, eventContext.KitchenOrder.Id, LogLevel.Information);

                // May be null when the terminal's queue or queue group cannot be resolved; the
                // null is passed on to the document generator as the line name.
                var expoQueueName = GetQueueName(cacheSnapshot.ExpoTerminal, queueContext, cacheSnapshot);

                PrintPickList(eventContext.KitchenOrder, cacheSnapshot.SmartGrillTag, expoQueueName,
                    expoTerminalPrinter, correlationId);
            }
            else
            {
                Terminal grillTerminal = null;

                // The first routed terminal whose code matches a spec-grill terminal wins, and any
                // later matches are ignored. A failed TryGetValue resets grillTerminal to null, so
                // after the loop it is non-null only if a match triggered the break.
                foreach (var terminal in terminalRoutingContext.TerminalsRouting)
                {
                    if (cacheSnapshot.SpecGrillTerminalByCode.TryGetValue(terminal.TerminalCode, out grillTerminal))
                    {
                        break;
                    }
                }

                if (grillTerminal == null)
                {
                    return (orderContext, queueContext, terminalRoutingContext, bumpContext, eventContext);
                }

                var printer = GetTerminalPrinter(grillTerminal, cacheSnapshot);
                if (printer == null)
                {
                    LogFormatted("Ошибка печати: устройство печати не определено. " +
                                 $"Заказ с идентификатором: {orderContext.KitchenOrderId}", nameof(PrintOrder),
                        correlationId, eventContext.KitchenOrder.Id, LogLevel.Error);

                    return (orderContext, queueContext, terminalRoutingContext, bumpContext, eventContext);
                }

                LogFormatted($"Принтер [{printer.Id}] был выбран для терминала [{grillTerminal.Id}], " +
                             $"код теримнала: [{grillTerminal.Code}]", nameof(PrintOrder), correlationId,
                    eventContext.KitchenOrder.Id);
                var queueName = GetQueueName(grillTerminal, queueContext, cacheSnapshot);
                PrintSpecGrill(eventContext.KitchenOrder, correlationId, cacheSnapshot.SmartGrillTag,
                    cacheSnapshot.PrintSpecGrillTag, queueName, printer, grillTerminal.Code);
            }

            return (orderContext, queueContext, terminalRoutingContext, bumpContext, eventContext);
        }

        public void Dispose()
        {
            _configurationManager.ConfigurationChanged -= OnConfigurationChanged;
            _configLock?.Dispose();
        }

        /// <summary>
        /// Documents are generated before the printer lock is taken, so only the actual printing
        /// and recording is serialized. The stopwatch starts before the lock, so the gauge includes
        /// time spent waiting for other prints on the same printer.
        /// </summary>
        private void PrintSpecGrill(IKitchenOrder kitchenOrder, Guid correlationId, IProductTagGroup smartGrillTag, 
            IProductTagGroup printSpecGrillTag, string lineName, IPrinterQueueRef printer, string terminalCode)
        {
            var cashName = GetCashRegisterName(kitchenOrder);
            var items = PrepeareProductItemsToPrint(kitchenOrder, smartGrillTag, printSpecGrillTag, cashName,
                lineName, correlationId, terminalCode);
            var lockObject = GetPrinterLock(printer.Id);
            var watch = new Stopwatch();
            watch.Start();
            lock (lockObject)
            {
                foreach (var item in items)
                {
                    // PrintCount is the item amount truncated to int: an amount of 2 prints two
                    // copies, and 0.5 prints none, although the item is still recorded below.
                    for (var i = 0; i < item.PrintCount; i++)
                    {
                        var document = new Document
                        {
                            Markup = XElement.Parse(item.DocumentString)
                        };

                        // Markup.Value is the concatenated text of all nodes, so a document
                        // consisting only of elements and attributes with no text is not sent to
                        // the printer.
                        if (!string.IsNullOrWhiteSpace(document.Markup.Value))
                        {
                            _pluginContextService.Print(printer, document, ignoreNoItemsToPrint: false);
                            LogFormatted("Произведена печать этикетки для слип гриля. " +
                                         $"Идентификатор блюда: {item.ItemId}. " +
                                         $"Идентификатор принтера: {printer.Id} " +
                                         $"Код терминала: {terminalCode}", nameof(PrintSpecGrill), correlationId,
                                kitchenOrder.Id);
                        }
                    }

                    // Recorded after all copies are sent. If Print throws, this item is not
                    // recorded and the remaining items are not printed, so the next event will
                    // consider them again. The stored hash is what PrepeareProductItemsToPrint
                    // compares against through Get with the same item id and terminal code.
                    _printedItemRepository.Upsert(new OrderItemSlip
                    {
                        TerminalCode = terminalCode,
                        OrderItemId = item.ItemId,
                        ItemHash = item.Hash,
                        DateCreated = DateTime.Now
                    });
                }
            }

            watch.Stop();
            _printTimeAverageMs?.SetValue(watch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Builds the register label from a fixed prefix followed by the number returned by the
        /// external data manager.
        /// </summary>
        private string GetCashRegisterName(IKitchenOrder kitchenOrder)
        {
            var cashRegisterNumber = _externalDataManager.GetCashRegisterNumber(kitchenOrder);
            return $"КТ#{cashRegisterNumber}";
        }

        /// <summary>
        /// Prints a single document covering the whole order, once. It uses the same per-printer
        /// lock and timing as the grill slips, and the document is generated before the lock is
        /// taken.
        /// </summary>
        private void PrintPickList(IKitchenOrder kitchenOrder, IProductTagGroup smartGrillTag, string lineName, IPrinterQueueRef printer, Guid correlationId)
        {
            var printDocument = _printDocumentGenerator.GeneratePickListDocument(kitchenOrder, smartGrillTag, lineName);
            var lockObject = GetPrinterLock(printer.Id);
            var watch = new Stopwatch();
            watch.Start();
            lock (lockObject)
            {
                _pluginContextService.Print(printer, new Document
                {
                    Markup = XElement.Parse(printDocument)
                }, ignoreNoItemsToPrint: false);
                LogFormatted("Произведена печать этикетки для пик листа. " +
                             $"Идентификатор заказа: {kitchenOrder.Id} " +
                             $"Идентификатор принтера: {printer.Id}", nameof(PrintPickList),
                    correlationId, kitchenOrder.Id);
            }
            watch.Stop();
            _printTimeAverageMs?.SetValue(watch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Builds one DocumentToPrint for each product item that still needs a slip on this
        /// terminal; other item kinds are skipped by OfType. An item is skipped if it was seen
        /// deleted on an earlier event, or if its current hash equals the hash last recorded for it
        /// on this terminal. A changed hash therefore causes a reprint.
        /// </summary>
        private List<DocumentToPrint> PrepeareProductItemsToPrint(IKitchenOrder order, IProductTagGroup sgTag,
            IProductTagGroup psgTag, string cashName, string lineName, Guid correlationId, string terminalCode)
        {
            var documents = new List<DocumentToPrint>();
            foreach (var item in order.Items.OfType<IKitchenOrderProductItem>())
            {
                if (_deletedItems.Contains(item.Id))
                {
                    LogFormatted("Для позиции не будет распечатан гриль слип, поскольку она удалена. " +
                                 $"Идентификатор позиции: {item.Id}" +
                                 $"Идентификатор блюда: {item.Product.Id}", nameof(PrepeareProductItemsToPrint),
                        correlationId, order.Id);
                    continue;
                }
                
                // The deleted item is only remembered here; on this event it continues to the hash
                // check, and only later events skip it at the check above.
                if (item.Deleted)
                {
                    _deletedItems.Add(item.Id);
                }

                var itemHash = _hashService.GetItemHash(item);
                LogFormatted($"Хэш для обрабатываемого заказа: {itemHash}", nameof(PrepeareProductItemsToPrint), correlationId, order.Id);
                var printedItem = _printedItemRepository.Get(item.Id, terminalCode);

                if (printedItem != null)
                {
                    LogFormatted($"Хэш закешированной позиции заказа: {printedItem.ItemHash}", nameof(PrepeareProductItemsToPrint), correlationId, order.Id);
                    // Ordinal, case-sensitive comparison; when there is no record for the item on
                    // this terminal, the item is always printed.
                    if (string.Equals(printedItem.ItemHash, itemHash))
                    {
                        LogFormatted("Для позиции не будет распечатан гриль слип, поскольку она уже была распечатана. " +
                                     $"Идентификатор позиции: {item.Id}", nameof(PrepeareProductItemsToPrint),
                            correlationId, order.Id);
                        continue;
                    }
                }
                LogFormatted($"Генерация документа для печати слип гриля для позиции: {item.Id}", nameof(PrepeareProductItemsToPrint), correlationId, order.Id);
                // The generator receives the whole order together with the item id.
                var document = _printDocumentGenerator.GenerateSpecGrillDocument(order, sgTag,
                    psgTag, cashName, lineName, item.Id);

                documents.Add(new DocumentToPrint
                {
                    DocumentString = document,
                    Hash = itemHash,
                    ItemId = item.Id,
                    PrintCount = (int)item.Amount
                });
            }

            return documents;
        }

        /// <summary>
        /// Tries the dish printer of the section mapped to the terminal in the snapshot, but only
        /// when the terminal has a printing section. Otherwise, or if that yields nothing, it falls
        /// back to the terminal's explicit printer id. Returns null when neither source gives a
        /// printer.
        /// </summary>
        private IPrinterQueueRef GetTerminalPrinter(Terminal terminal, PrinterServiceCacheSnapshot cacheSnapshot)
        {
            IPrinterQueueRef printer = null;
            if (terminal.PrintingSection != null)
            {
                cacheSnapshot.SectionByTerminalId.TryGetValue(terminal.Id, out var restaurantSection);
                printer = _pluginContextService.TryGetDishPrinter(restaurantSection, secondPrint: false);
            }

            if (printer == null && terminal.PrinterForPrinting != null)
            {
                printer = TryGetPrinterById(terminal.PrinterForPrinting.Value);
            }

            return printer;
        }

        /// <summary>
        /// Finds a printer only if it is the dish printer of some section, taking the first match
        /// in section order. It walks the live cache's sections, not the snapshot.
        /// </summary>
        private IPrinterQueueRef TryGetPrinterById(Guid printerId)
        {
            foreach (var section in _printerServiceCache.Sections)
            {
                var printer = _pluginContextService.TryGetDishPrinter(section, secondPrint: false);
                if (printer != null && printer.Id == printerId)
                {
                    return printer;
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves the name in a chain: terminal to queue code in the snapshot, then to the queue
        /// data in the context with that code, then to the queue group by group code, and finally
        /// to the queue with that code inside the group. Returns null when any link is missing.
        /// </summary>
        private string GetQueueName(Terminal terminal, QueueContext queueContext, PrinterServiceCacheSnapshot cacheSnapshot)
        {
            cacheSnapshot.QueueCodeByTerminal.TryGetValue(terminal, out var queueCode);
            var queueInfo = queueContext.QueuesByQueueTypes.FirstOrDefault(q => q.QueueData.Queue.Code == queueCode)?.QueueData;
            if (queueInfo == null)
            {
                return null;
            }

            if (!cacheSnapshot.QueueGroupByCode.TryGetValue(queueInfo.QueueGroupCode, out var queueGroup))
            {
                return null;
            }

            return queueGroup.Queues.FirstOrDefault(a => a.Code == queueInfo.Queue.Code)?.Name;
        }

        private object GetPrinterLock(Guid printerId)
        {
            // Under a race, GetOrAdd may run the factory more than once, but only one object is
            // stored and every caller gets that same instance.
            return _lockObjectByPrinterId.GetOrAdd(printerId, _ => new object());
        }

        /// <summary>
        /// Produces "[correlation] [PrintService] [method] [order]: message", with "-" for a
        /// missing id. Information and Error map to the matching logger calls, and every other
        /// level is logged as a warning.
        /// </summary>
        private void LogFormatted(string message, string methodName, Guid? correlationId = null, Guid? orderId = null, LogLevel logLevel = LogLevel.Information)
        {
            var text = $"[{(correlationId.HasValue ? correlationId.ToString() : "-")}] [{nameof(PrintService)}] [{methodName}] " +
                                                $"[{(orderId.HasValue ? orderId.ToString() : "-")}]: {message}";

            switch (logLevel)
            {
                case LogLevel.Information:
                    _logger.Information(text);
                    break;
                case LogLevel.Error:
                    _logger.Error(text);
                    break;
                default:
                    _logger.Warning(text);
                    break;
            }
        }

        /// <summary>
        /// The write lock waits for snapshot construction in progress to finish and blocks new
        /// snapshots while FillCache updates the shared cache in place.
        /// </summary>
        private void OnConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            _configLock.EnterWriteLock();

            try
            {
                LogFormatted("Получены новые настройки плагина, обновление настроек печати...", nameof(OnConfigurationChanged), logLevel: LogLevel.Warning);
                _printerServiceCache.FillCache(e.Configuration);
                LogFormatted("Обновление настроек печати завершено.", nameof(OnConfigurationChanged), logLevel: LogLevel.Warning);
            }
            finally
            {
                _configLock.ExitWriteLock();
            }
        }
    }
}
