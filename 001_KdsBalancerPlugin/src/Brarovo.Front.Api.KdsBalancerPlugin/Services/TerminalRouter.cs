/*
 * Routes a kitchen order to the terminals listed in the plugin settings and later applies the
 * stored routing when a terminal bumps that order. Route evaluates every configured terminal,
 * builds one routing record per terminal that takes the order, and keeps these records both in an
 * in-memory dictionary keyed by kitchen order id and in the routing repository. ProcessBumpRequest
 * and CouldBeBumped read that routing back, checking the dictionary first and then the repository.
 * ProcessBumpRequest pushes the pending order and item statuses into the bump context and the
 * plugin context service, then clears the routing. Settings are rebuilt whenever the configuration
 * manager raises ConfigurationChanged, and Dispose detaches that handler.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;

using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Extensions;
using Brarovo.Front.Api.KdsBalancerPlugin.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Bump;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing.Predicates;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services
{
	#region Using status constants

	using KdsOrderStatus = KitchenOrderProcessingStatus;
	using KdsOrderItemStatus = KitchenOrderItemProcessingStatus;

	#endregion

	/// <summary>
	/// Класс для реализации контракта <see cref="ITerminalRouter"/>,
	/// позволяет выполнять маршрутизацию заказов и блюд по локальным
	/// терминалам, обрабатывать запросы на бамп для терминалов.
	/// </summary>
	internal sealed partial class TerminalRouter : ITerminalRouter, IDisposable, IHasCache
	{
		#region Fields

		/// <summary>
		/// Представляет собой объект логирования.
		/// </summary>
		private readonly IPluginLogger _logger;

		/// <summary>
		/// Объект репозитория, предоставляющий методы для работы с данными
		/// маршрутизации заказов и их позиций на терминалы.
		/// </summary>
		private readonly IRoutingRepository _routingRepository;

		/// <summary>
		/// Предоставляет доступ к API плагина с методами для работы
		/// с сущностями системы Front. Используется для получения
		/// <see cref="IKitchenOrder">заказов</see>,
		/// <see cref="IKitchenOrderProductItem">позиций заказов</see> и
		/// обновления их статусов.
		/// </summary>
		private readonly IPluginContextService _pluginContextService;

		/// <summary>
		/// Предоставляет доступ к объекту конфигурации плагина <see cref="Configuration"/>.
		/// Представляет обвертку для прослушивания событий об изменении конфигурации и
		/// для хранения значения конфигурации.
		/// </summary>
		private readonly TerminalRouterSettingsManager _settings;

		/// <summary>
		/// Объект для работы с текущей датой и временем.
		/// </summary>
		private readonly TimeProvider _timeProvider;

		/// <summary>
		/// Объект для работы с конфигурацией плагина.
		/// </summary>
		private readonly IConfigurationManager _configurationManager;

		/// <summary>
		/// Предоставляет доступ к кэшу маршрутов заказов на терминалы.
		/// Пара ключ,значение представлена идентификатором заказа
		/// и полученными для него данными маршрутизации.
		/// </summary>
		/// <remarks>
		/// Может быть удалена после полной поддержки KfsdPostponeUponKitchen.
		/// Сейчас она необходима для передачи из Route в ProcessBumpRequest
		/// информации для обновления кэша Front-а.
		/// </remarks>
		private readonly ConcurrentDictionary<Guid, List<OrderTerminalRouting>> _cachedRouting;

		#endregion

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="TerminalRouter"/>.
		/// </summary>
		/// <param name="logger">
		/// Предоставляет методы записи в лог.
		/// </param>
		/// <param name="routingRepository">
		/// Предоставляет доступ к данным маршрутизации заказов по терминалам (в случае, если
		/// клиент использует KfsdPostponeUponKitchen - одним из терминалов может быть Front).
		/// </param>
		/// <param name="pluginContextService">
		/// Представляет объект используемый для взаимодействия противоположного направления:
		/// из плагина продаж ресторанной выручки в систему Front Office.
		/// </param>
		/// <param name="timeProvider">
		/// Предоставляет методы для работы с текущей датой и временем.
		/// </param>
		/// <param name="configurationManager">
		/// Предоставляет обвертку для работы с конфигурацией плагина, уведомляет
		/// об изменениях конфигурации с помощью события <see cref="IConfigurationManager.ConfigurationChanged"/>.
		/// </param>
		public TerminalRouter(
			IPluginLogger logger,
			IRoutingRepository routingRepository,
			IPluginContextService pluginContextService,
			TimeProvider timeProvider,
			IConfigurationManager configurationManager)
		{
			// Each dependency is checked before it is stored, so a missing service fails at
			// construction rather than on the first route or bump.
			CheckThat.IsNotNull(logger, nameof(logger));
			CheckThat.IsNotNull(routingRepository, nameof(routingRepository));
			CheckThat.IsNotNull(pluginContextService, nameof(pluginContextService));
			CheckThat.IsNotNull(timeProvider, nameof(timeProvider));
			CheckThat.IsNotNull(configurationManager, nameof(configurationManager));

			_logger = logger;
			_routingRepository = routingRepository;
			_pluginContextService = pluginContextService;
			_timeProvider = timeProvider;

			// The settings start from the configuration current at construction time; later
			// configuration changes reach them only through OnConfigurationChanged.
			_settings = new TerminalRouterSettingsManager(
				configurationManager.GetConfiguration());

			_cachedRouting = new ConcurrentDictionary<Guid, List<OrderTerminalRouting>>();

			_configurationManager = configurationManager;
			// The handler only touches _settings, which is already built at this point, so an
			// event raised right after subscription finds a usable object.
			_configurationManager.ConfigurationChanged += OnConfigurationChanged;
		}

		/// <summary>
		/// Освобождает ресурсы.
		/// </summary>
		public void Dispose()
		{
			// Detaching the handler stops the configuration manager's event from keeping this
			// router alive or calling it after disposal.
			_configurationManager.ConfigurationChanged -= OnConfigurationChanged;
			_settings?.Dispose();
		}

		/// <summary>
		/// Очищает кэш. При очистке из кэша будут удалены все данные маршрутизации заказов по терминалам.
		/// </summary>
		public void ClearCache()
		{
			// Only the in-memory copy is dropped; repository records stay, so GetOrderRouting will
			// still load them for later requests.
			_cachedRouting.Clear();
		}

		/// <summary>
		/// Определяет необходимость тасования записи заказа.
		/// </summary>
		/// <param name="kitchenOrderId">
		/// Идентификатор кухонного заказа.
		/// </param>
		/// <param name="terminalCode">
		/// Код терминала.
		/// </param>
		/// <param name="needToClear">
		/// <see langword="true"/> - если в запросе об очистке очереди заказов.
		/// </param>
		/// <returns>
		/// <see langword="true"/> - если заказ может быть тасован.
		/// </returns>
		public bool CouldBeBumped(
			Guid kitchenOrderId,
			string terminalCode,
			bool needToClear)
		{
			// A clear request is always treated as bumpable, whatever routing is stored for the
			// order.
			if (needToClear)
			{
				return true;
			}

			var routingInfo = GetOrderRouting(kitchenOrderId);

			if (routingInfo == null || routingInfo.Count == 0)
			{
				return false;
			}

			// TerminalCode is compared with ==, which is an exact, case-sensitive match; a
			// terminal with no record yields null, and HasAnyUpdates turns that into false.
			var terminalRouting = routingInfo.FirstOrDefault(r => r.TerminalCode == terminalCode);

			return HasAnyUpdates(terminalRouting);
		}

		/// <summary>
		/// Returns the same context instances it receives, possibly modified: on success the bump
		/// context carries the new statuses and the event context may hold a freshly read order.
		/// </summary>
		public (EventContext, BumpContext) ProcessBumpRequest(
			EventContext eventContext,
			BumpContext bumpContext)
		{
			var logPrefix = GetLogPrefix(eventContext);
			_logger.Information($"{logPrefix} Get bump request for terminal [{bumpContext?.TerminalCode}].");

			var routingInfo = GetOrderRouting(eventContext.KitchenOrder.Id);

			if (routingInfo == null || routingInfo.Count == 0)
			{
				_logger.Warning($"{logPrefix} No routing info was saved. Skip bump request.");

				return (eventContext, bumpContext);
			}

			// Only the record of the terminal that sent the bump is applied; records for other
			// terminals of the same order are not used here.
			var terminalRouting = routingInfo.FirstOrDefault(r => r.TerminalCode == bumpContext.TerminalCode);

			if (!HasAnyUpdates(terminalRouting))
			{
				_logger.Information($"{logPrefix} No updates for terminal [{bumpContext?.TerminalCode}].");

				// With nothing to apply, routing is kept for later bumps unless the request asks
				// to clear it.
				if (bumpContext.NeedToClear)
				{
					_logger.Information($"{logPrefix} Requested to clear routing data.");

					ClearOrderRouting(eventContext.KitchenOrder.Id);
				}

				return (eventContext, bumpContext);
			}

			// Only item records with a pending status become updates. For example, three routed
			// items with next statuses Cooked, null and Cooked give two OrderItemUpdate entries.
			var itemsUpdate = terminalRouting.ItemRouting
			                                 .Where(item => item.NextItemStatus.HasValue)
			                                 .Select(item => new OrderItemUpdate(item.Id, item.NextItemStatus.Value))
			                                 .ToArray();

			// Записываем данные маршрутизации в bumpContext - для update в bump-request
			bumpContext.Update(terminalRouting.NextOrderStatus, itemsUpdate);

			// Входим в режим редкатирования
			_pluginContextService.CreateEditSession();

			// Item statuses are written before the order status. If either call throws, the error
			// is logged and the method returns early, so the routing is not cleared on this path
			// and stays available to GetOrderRouting.
			try
			{
				ChangeItemsStatus(eventContext.KitchenOrder, itemsUpdate, logPrefix);

				ChangeOrderStatus(eventContext.KitchenOrder, terminalRouting, logPrefix);
			}
			catch (Exception exc)
			{
				_logger.Error($"{logPrefix} Error trying to update order and items status: {exc.Message}.");

				return (eventContext, bumpContext);
			}

			_logger.Information($"{logPrefix} Order and order's items statuses were updated.");

			// Clearing after a successful update means a repeated bump for the same order finds no
			// routing and is skipped with a warning.
			ClearOrderRouting(eventContext.KitchenOrder.Id);

			_logger.Information($"{logPrefix} Routing for order was cleared.");

			// The order is read again so that the event context carries the statuses just written;
			// when the lookup returns null, the previous entity stays in the context.
			var kitchenOrder = _pluginContextService.TryGetKitchenOrderById(eventContext.KitchenOrder.Id);

			if (kitchenOrder != null)
			{
				_logger.Information($"{logPrefix} Update kitchen order entity in event context.");

				eventContext.SetKitchenOrder(kitchenOrder);
			}

			_logger.Information($"{logPrefix} End bump request processing.");

			return (eventContext, bumpContext);
		}

		/// <summary>
		/// Builds the routing for all configured terminals, replaces any routing stored earlier for
		/// the order, and returns the contexts together with the routing for the active terminals
		/// only.
		/// </summary>
		public (EventContext, BumpContext, OrderContext, QueueContext, TerminalRoutingContext) Route(
			EventContext eventContext,
			BumpContext bumpContext,
			OrderContext orderContext,
			QueueContext queueContext)
		{
			var logPrefix = GetLogPrefix(eventContext);
			_logger.Information($"{logPrefix} Got route request for order.");

			// An automatic bump bypasses terminal evaluation completely: stored routing is
			// removed, the event is finished and an empty routing context is returned.
			if (bumpContext != null && bumpContext.IsAutomatic)
			{
				_logger.Information($"{logPrefix} Autobump requested was retreived. Clear routing data for order.");

				ClearOrderRouting(eventContext.KitchenOrder.Id);

				eventContext.Finish();

				var routingContext =
					new TerminalRoutingContext(Array.Empty<TerminalRoutingInfo>());

				return (eventContext, bumpContext, orderContext, queueContext, routingContext);
			}

			_logger.Information($"{logPrefix} Finding routing for order.");

			// Offline terminals are left out of the returned context but still get a stored
			// routing record below; the set itself is used only for logging.
			var offlineTerminals = new HashSet<string>();
			var orderRouting = new List<OrderTerminalRouting>(_settings.TerminalsCount);
			var routingInfo = new List<TerminalRoutingInfo>(_settings.TerminalsCount);
			foreach (var terminal in _settings.Terminals)
			{
				// A null result means the terminal takes no part in this order, so nothing is
				// stored for it.
				var terminalRouting = GetTerminalRouting(terminal, orderContext, queueContext, logPrefix);

				if (terminalRouting != null)
				{
					if (!terminalRouting.IsOffline)
					{
						routingInfo.Add(terminalRouting);
					}
					else
					{
						offlineTerminals.Add(terminalRouting.TerminalCode);
					}

					// Each record gets a new id, and its item records point back to it through
					// routing.Id.
					var routing = OrderTerminalRouting.Create(
						Guid.NewGuid(),
						eventContext.KitchenOrder.Id,
						terminalRouting.TerminalCode,
						terminalRouting.NextOrderStatus,
						terminalRouting.ViewMode);

					foreach (var itemRouting in terminalRouting.OrderItemsRouting)
					{
						routing.AddItemRouting(
							OrderItemRouting.Create(
								itemRouting.ItemId,
								routing.Id,
								itemRouting.NextItemStatus));
					}

					orderRouting.Add(routing);
				}
			}

			// The records are persisted only after all terminals are processed, so the stored
			// routing always reflects one complete pass over the settings.
			UpdateOrderRouting(eventContext, orderRouting);

			var activeTerminals = string.Join(", ", routingInfo.Select(r => r.TerminalCode));
			_logger.Information($"{logPrefix} Create routing context for active terminals [{activeTerminals}].");
			_logger.Information($"{logPrefix} Offline terminals [{string.Join(", ", offlineTerminals)}].");

			var context = new TerminalRoutingContext(routingInfo);

			// The event is finished only when no active terminal receives the order and the order
			// is closed. For example, a closed order whose only terminals are offline ends the
			// event here.
			if (routingInfo.Count == 0 && orderContext.OrderStatus == OrderStatus.Closed)
			{
				eventContext.Finish();
			}

			return (eventContext, bumpContext, orderContext, queueContext, context);
		}

		private void OnConfigurationChanged(
			object sender,
			ConfigurationChangedEventArgs e)
		{
			_settings.UpdateSettings(e.Configuration);
		}

		/// <summary>
		/// Repository records are removed first, so new routing replaces earlier routing for the
		/// order instead of merging with it. An empty list also drops the cache entry and leaves
		/// nothing stored. The cache keeps the same list instance that is passed to the repository.
		/// </summary>
		private void UpdateOrderRouting(
			EventContext eventContext,
			List<OrderTerminalRouting> orderRouting)
		{
			_routingRepository.Remove(eventContext.KitchenOrder.Id);

			if (orderRouting.Count == 0)
			{
				_cachedRouting.TryRemove(eventContext.KitchenOrder.Id, out _);

				return;
			}

			_cachedRouting.AddOrUpdate(
				eventContext.KitchenOrder.Id,
				_ => orderRouting,
				(_, __) => orderRouting);
			
			_routingRepository.AddMany(orderRouting);
		}

		/// <summary>
		/// A repository result is returned without being written back to the cache, so later calls
		/// for that order query the repository again.
		/// </summary>
		private ICollection<OrderTerminalRouting> GetOrderRouting(
			Guid kitchenOrderId)
		{
			if (_cachedRouting.TryGetValue(kitchenOrderId, out var routingInfo))
			{
				return routingInfo;
			}

			return _routingRepository.GetWithItemsRouting(kitchenOrderId);
		}

		/// <summary>
		/// Routing is removed from both stores so that neither lookup path can return stale data.
		/// </summary>
		private void ClearOrderRouting(
			Guid kitchenOrderId)
		{
			_cachedRouting.TryRemove(kitchenOrderId, out _);

			_routingRepository.Remove(kitchenOrderId);
		}

		/// <summary>
		/// Returns true when the order status or at least one item status is pending. For example,
		/// a record with no order status and items whose next statuses are null and Cooked returns
		/// true.
		/// </summary>
		private static bool HasAnyUpdates([CanBeNull] OrderTerminalRouting terminalRouting)
		{
			if (terminalRouting == null)
			{
				return false;
			}

			if (terminalRouting.NextOrderStatus.HasValue)
			{
				return true;
			}

			if (terminalRouting.ItemRouting.Count == 0)
			{
				return false;
			}

			return terminalRouting.ItemRouting.Any(item => item.NextItemStatus.HasValue);
		}

		/// <summary>
		/// The stored status is converted through KitchenStatusHelper before it is written. The
		/// exception is logged and rethrown so that the caller's catch block can abort the bump.
		/// </summary>
		private void ChangeOrderStatus(
			IKitchenOrder kitchenOrder,
			OrderTerminalRouting terminalRouting,
			string logPrefix)
		{
			if (!terminalRouting.NextOrderStatus.HasValue)
			{
				return;
			}

			var kdsOrderStatus =
				KitchenStatusHelper.GetKitchenOrderProcessingStatus(terminalRouting.NextOrderStatus.Value);

			_logger.Information($"{logPrefix} Update order status to [{kdsOrderStatus}].");

			try
			{
				_pluginContextService.SetKitchenOrderProcessingStatus(
					kitchenOrder.Id, kdsOrderStatus);
			}
			catch (Exception e)
			{
				_logger.Error(e, $"{logPrefix} Error while updating order's status.");

				throw;
			}

			_logger.Information($"{logPrefix} Order status was successfully updated.");
		}

		/// <summary>
		/// Updates are grouped by target status, so the service is called once per status. For
		/// example, A and B going to Cooked and C going to Served result in two calls.
		/// </summary>
		private void ChangeItemsStatus(
			IKitchenOrder kitchenOrder,
			OrderItemUpdate[] itemsUpdate,
			string logPrefix)
		{
			if (itemsUpdate.Length == 0)
			{
				return;
			}

			// Both queries are deferred, so they are evaluated again for each FirstOrDefault below
			// and read the order's current Items every time.
			var items = kitchenOrder.Items.OfType<IKitchenOrderProductItem>();
			var separatedModifiers = items.SelectMany(item => item.Modifiers.Where(mod => mod.IsSeparate));

			var groupedItemsUpdate =
				itemsUpdate.GroupBy(item => item.UpdatedStatus)
				           .ToDictionary(i => i.Key, i => i.AsEnumerable());

			foreach (var pairGroup in groupedItemsUpdate)
			{
				var cookingItems = new List<IKitchenOrderCookingItem>();
				var separateModifiersToUpdate = new List<IKitchenOrderModifierItem>();
				var itemsName = new List<string>();

				foreach (var itemUpdate in pairGroup.Value)
				{
					// An id is looked up among product items first and then among separate
					// modifiers; deleted matches and ids found in neither list are skipped without
					// logging.
					var cookingItem = items.FirstOrDefault(item => item.Id == itemUpdate.ItemId);
					if (cookingItem != null && !cookingItem.Deleted)
					{
						cookingItems.Add(cookingItem);
						itemsName.Add(cookingItem.Product.Name);

						continue;
					}

					var separateItem = separatedModifiers.FirstOrDefault(item => item.Id == itemUpdate.ItemId);
					if (separateItem != null && !separateItem.Deleted)
					{
						separateModifiersToUpdate.Add(separateItem);
						itemsName.Add(separateItem.Product.Name);
					}
				}

				KdsOrderItemStatus updatedStatus = pairGroup.Key;

				// A group that has no live items left is skipped, so the service is never called
				// with two empty lists.
				if (cookingItems.Count == 0 && separateModifiersToUpdate.Count == 0)
				{
					_logger.Information($"{logPrefix} No not deleted items were " +
					                    $"found to update to new status [{updatedStatus}].");

					continue;
				}

				_logger.Information(
					$"{logPrefix} Update items [{string.Join(", ", itemsName)}] " +
					$"status to [{updatedStatus}].");

				try
				{
					_pluginContextService.ChangeKitchenOrderItemsProcessingStatus(
						kitchenOrder.Id,
						cookingItems,
						separateModifiersToUpdate,
						updatedStatus);
				}
				catch (Exception e)
				{
					_logger.Error(e, $"{logPrefix} Error while updating order item's status.");

					// The exception is rethrown so that ProcessBumpRequest stops and does not
					// clear the routing.
					throw;
				}

				_logger.Information($"{logPrefix} Order item's statuses were successfully updated.");
			}
		}

		/// <summary>
		/// Returns the terminal code together with an offline flag. An active terminal yields its
		/// own code, or a null code when its order list excludes this order. An inactive terminal
		/// yields its backup code marked online, or its own code marked offline when no backup is
		/// configured.
		/// </summary>
		[NotNull]
		private (string, bool) GetTerminalCode(
			[NotNull] Terminal terminal,
			Guid orderId)
		{
			// Для (Code + IsOffline)
			(string, bool) OnlineResult(string terminalCode) => (terminalCode, false);
			(string, bool) OfflineResult(string terminalCode) => (terminalCode, true);

			if (terminal.IsActive)
			{
				if (!IsTerminalAvailableForOrder(terminal, orderId))
				{
					return OnlineResult(null);
				}

				return OnlineResult(terminal.Code);
			}

			var backupTerminalCode = _settings.GetBackupTerminalCode(terminal.Code);

			if (string.IsNullOrEmpty(backupTerminalCode))
			{
				return OfflineResult(terminal.Code);
			}

			return OnlineResult(backupTerminalCode);
		}

		/// <summary>
		/// Only visible items are considered, and items that match no predicate are left out; the
		/// list capacity is still sized for all kitchen items.
		/// </summary>
		private List<OrderItemRoutingInfo> GetItemsRouting(
			Terminal terminal,
			OrderContext orderContext,
			bool allowNextStatusTransition,
			string logPrefix)
		{
			var itemsRouting = new List<OrderItemRoutingInfo>(orderContext.KitchenItems.Count);
			foreach (var kitchenItem in orderContext.KitchenItems.Where(i => i.IsVisible))
			{
				var itemRouting = GetItemRouting(kitchenItem, terminal, orderContext, allowNextStatusTransition);

				if (itemRouting != null)
				{
					_logger.Information(
						$"{logPrefix} Route item [{kitchenItem.ProductName}] " +
						$"on terminal [{terminal.Code}]. " +
						$"Next item status [{itemRouting.NextItemStatus}].");

					itemsRouting.Add(itemRouting);
				}
			}

			return itemsRouting;
		}

		private static bool AllowNextStatusTransition(Terminal terminal, OrderContext orderContext)
		{
			// The checks run in order and the first match decides: bumping unpaid orders, then a
			// closed or deleted order, then payment state, then SkipCar. For example, an open,
			// paid order with SkipCar set on a terminal that does not bump unpaid orders gives
			// false.
			if (terminal.BumpUnpaidOrders)
			{
				return true;
			}

			if (orderContext.OrderStatus == OrderStatus.Closed
			    || orderContext.OrderStatus == OrderStatus.Deleted)
			{
				return true;
			}

			if (!orderContext.IsPaymentProcessed)
			{
				return false;
			}

			return !orderContext.SkipCar;
		}

		private static bool IsTerminalAvailableForOrder(
			Terminal terminal, Guid orderId)
		{
			// When IsNullOrEmpty reports OrderIds as empty, the terminal accepts every order;
			// otherwise it accepts only the listed ids.
			if (terminal.OrderIds.IsNullOrEmpty())
			{
				return true;
			}

			return terminal.OrderIds.Contains(orderId);
		}

		private bool ShouldBeShownOnTerminal(
			OrderPredicate predicate,
			OrderContext orderContext,
			IReadOnlyCollection<int> queueCodes)
		{
			// All four checks must pass, and an empty predicate set acts as a wildcard. If
			// OrderTypes is non-empty, an order with no type id fails. The queue check passes when
			// any of the order's queue codes is in the predicate's set.
			return OrderTypesPredicateResult()
			       && SourceCodePredicateResult()
			       && OrderStatePredicateResult()
			       && QueueCodePredicateResult();

			#region Предикаты

			// Вернуть a == b, если предикат не пустой
			// Иначе вернуть true

			bool OrderTypesPredicateResult() => predicate.OrderTypes.Count == 0
			                                    || orderContext.OrderTypeId.HasValue
			                                    && predicate.OrderTypes.Contains(orderContext.OrderTypeId.Value);

			bool SourceCodePredicateResult() => predicate.SourceCodes.Count == 0
			                                    || predicate.SourceCodes.Contains(orderContext.SourceName);

			bool OrderStatePredicateResult() => predicate.OrderStates.Count == 0
			                                    || predicate.OrderStates.Contains(orderContext.State);

			bool QueueCodePredicateResult() => predicate.QueueCodes.Count == 0
			                                   || queueCodes.Any(predicate.QueueCodes.Contains);

			#endregion
		}

		private OrderItemRoutingInfo GetItemRouting(
			KitchenOrderItem item,
			Terminal terminal,
			OrderContext orderContext,
			bool allowNextStatusTransition)
		{
			// Predicates are tried in configured order and the first match decides the item's
			// routing, so earlier predicates take priority.
			foreach (var predicate in _settings.GetOrderItemPredicates(terminal.Code))
			{
				if (HasValidProductionPlace(item, predicate)
				    && HasValidPreparationStatus(item, orderContext, predicate))
				{
					// When transitions are not allowed, the item is still routed to the terminal,
					// but without a next status.
					return allowNextStatusTransition
						? new OrderItemRoutingInfo(item.Id, predicate.NextStatus)
						: new OrderItemRoutingInfo(item.Id);
				}
			}

			return null;
		}

		/// <summary>
		/// Проверка соответствия производственного места (кухни) блюда
		/// и места (кухни) в предикате.
		/// </summary>
		private static bool HasValidProductionPlace(
			KitchenOrderItem item, OrderItemPredicate predicate)
		{
			// An item matches only when its CookingPlaceId exactly equals the predicate's
			// production place code.
			return predicate.ProductionPlaceCode == item.CookingPlaceId;
		}

		/// <summary>
		/// Проверка соответствия статуса обработки позиции заказа
		/// статусу блюда в предикате.
		/// </summary>
		private static bool HasValidPreparationStatus(
			KitchenOrderItem item, OrderContext orderContext, OrderItemPredicate predicate)
		{
			// A predicate with no preparation status matches an item in any status.
			return predicate.PreparationStatus == null
			       || predicate.PreparationStatus == GetLastItemStatus(item, orderContext);
		}

		/// <summary>
		/// For a deleted item, the status saved in SavedDeletedItems is used when an entry exists;
		/// otherwise the item's current ProcessingStatus is returned.
		/// </summary>
		private static KitchenOrderItemProcessingStatus GetLastItemStatus(
			KitchenOrderItem item, OrderContext orderContext)
		{
			if (!item.Deleted)
			{
				return item.ProcessingStatus;
			}

			if (orderContext.SavedDeletedItems.IsNullOrEmpty())
			{
				return item.ProcessingStatus;
			}

			var savedItem = orderContext.SavedDeletedItems.FirstOrDefault(
				deletedItem => deletedItem.ItemId == item.Id);

			if (savedItem == null)
			{
				return item.ProcessingStatus;
			}

			return savedItem.ProcessingStatus;
		}

		private static string GetLogPrefix(EventContext eventContext)
		{
			// Produces a prefix of the form [correlation id][TerminalRouter][order id], so that
			// log lines can be grouped by event and order.
			return $"[{eventContext.CorrelationId}]" +
			       $"[{nameof(TerminalRouter)}]" +
			       $"[{eventContext.KitchenOrder.Id}]";
		}
	}
}
