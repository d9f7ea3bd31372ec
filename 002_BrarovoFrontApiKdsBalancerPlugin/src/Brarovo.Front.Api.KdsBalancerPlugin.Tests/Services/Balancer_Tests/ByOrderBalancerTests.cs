/*
 * Tests a by-order kitchen balancer against one fixed setup of three queue types, four queues and
 * three order items, driving it only through its public Balance and ClearClosedOrderBalanceData
 * calls. The constructor builds the setup, points the configuration manager mock at it and only
 * then creates the balancer, so each test gets a fresh balancer. Two nested subclasses make
 * internals visible: the inner one reads the base Balancer's private load and result dictionaries
 * by reflection, and the outer one records every item group returned by the load-based balancing
 * step. Most tests balance the original order once, then rebalance a modified copy of the order
 * context and check the load per queue code and the cached result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using AutoFixture;
using FluentAssertions;
using FluentAssertions.Execution;
using Moq;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.BalanceResult;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;
using Xunit;
using QueueType = Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.QueueType;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services.Balancer_Tests
{
    /// <summary>
    /// xUnit creates a new instance of this class for each test, so the null-forgiven fields below
    /// are always assigned by the constructor before any test body reads them.
    /// </summary>
    public sealed class ByOrderBalancerTests
    {
        /// <summary>
        /// q1 and q4 belong to KITCHEN, q2 to SERVICE and q3 to DRINKS. Their codes are 10, 20, 30
        /// and 40, and these codes are the keys of the load map checked in the assertions.
        /// </summary>
        Queue _q1 = null!;
        Queue _q2 = null!;
        Queue _q3 = null!;
        Queue _q4 = null!;

        /// <summary>
        /// Items A, B and C carry cooking places cookA, cookB and a place no queue type lists. That
        /// place decides which queue types each item can reach.
        /// </summary>
        KitchenOrderItem _itemA = null!;
        KitchenOrderItem _itemB = null!;
        KitchenOrderItem _itemC = null!;

        /// <summary>
        /// The configuration is what the configuration manager mock returns. The three contexts go
        /// into every Balance call, and the tests substitute a modified OrderContext on the second
        /// call.
        /// </summary>
        PluginConfiguration _pluginConfiguration = null!;
        OrderContext _orderContext = null!;
        EventContext _eventContext = null!;
        BumpContext _bumpContext = null!;

        /// <summary>
        /// KITCHEN and DRINKS accept only the cooking places in their CookingPlaces list, while
        /// SERVICE sets UseAllCookingPlaces and has no list.
        /// </summary>
        QueueType _typeKitchen = null!;
        QueueType _typeService = null!;
        QueueType _typeDrinks = null!;

        /// <summary>
        /// Only GetConfiguration is set up. Any other call on these default, loose Moq mocks
        /// returns a default value instead of failing the test.
        /// </summary>
        private readonly Mock<IPluginLogger> _loggerMock;
        private readonly Mock<IConfigurationManager> _configurationManagerMock;
        private readonly Mock<IBalanceResultRepository> _balanceResultRepositoryMock;

        /// <summary>
        /// Typed as the capturing subclass so tests reach both CapturedGroups and the two reflected
        /// maps through one reference.
        /// </summary>
        private readonly CaptureByOrderBalancer _sut;

        public ByOrderBalancerTests()
        {
            _loggerMock = new Mock<IPluginLogger>();
            _configurationManagerMock = new Mock<IConfigurationManager>();
            _balanceResultRepositoryMock = new Mock<IBalanceResultRepository>();
            // Runs before the balancer is created, so GetConfiguration already returns the test
            // configuration whenever the balancer asks for it.
            CreateTestConfigurationAndOrder();

            _sut = new CaptureByOrderBalancer(
                _loggerMock.Object,
                _configurationManagerMock.Object,
                _balanceResultRepositoryMock.Object
            );
        }

        /// <summary>
        /// Balances the untouched order once. Expected routing: A reaches KITCHEN and SERVICE, B
        /// reaches DRINKS and SERVICE, and C reaches only SERVICE, which gives three groups, one
        /// per queue type.
        /// </summary>
        [Fact]
        public void BalanceNewKitchenOrder_PositiveScenario_CapturesCorrectGroupsAndIncrementsQueues()
        {
            _sut.Balance(_eventContext,
                _bumpContext,
                _orderContext);

            // CapturedGroups collects every group returned by the load-based step on this
            // instance. It is never cleared, so the count of three depends on this being the first
            // balance of the test.
            var capturedGroups = _sut.CapturedGroups;

            using (new AssertionScope())
            {
                // Сформироовались три группы
                capturedGroups.Should().HaveCount(3, "Должно быть ровно 3 группы – по типам очередей");

                // SERVICE: все три позиции (A, B, C) с UseAllCookingPlaces = true
                var serviceGroup = capturedGroups.Single(g => g.QueueTypeId == _typeService.Id);
                // The SERVICE group must hold all three item ids in any order, because
                // BeEquivalentTo ignores ordering.
                serviceGroup.KitchenOrderItemInfos
                    .Select(item => item.Id)
                    .Should().BeEquivalentTo(
                        new[] { _itemA.Id, _itemB.Id, _itemC.Id },
                        "SERVICE доступен для всех позиций (UseAllCookingPlaces = true)");
                // Load is counted per group, not per item. The SERVICE group holds three items,
                // yet q2 is expected at 1.
                _sut.Exposed_QueueLoadByQueueCodeMap[_q2.Code].Should().Be(1,
                    "SERVICE'у доступна одна очередь и мы в нее должны были послать заказ.");

                // KITCHEN: только A (cookingPlace = cookA)
                var kitchenGroup = capturedGroups.Single(g => g.QueueTypeId == _typeKitchen.Id);
                kitchenGroup.KitchenOrderItemInfos
                    .Select(item => item.Id)
                    .Should().BeEquivalentTo(
                        new[] { _itemA.Id },
                        $"{_itemA} по месту готовки соответствует кухне");
                // q4 lists cookA in RestrictedProductionPlaces. That leaves q1 as the only KITCHEN
                // queue that can take item A, whatever the current loads are.
                kitchenGroup.QueueData.Queue.Code.Should().Be(_q1.Code,
                    "Кухне соответствуют 2 очереди q1, q4, но у q4 заблокировано cookingPlaceAпоэтому itemA пойдет в q1");
                // One KITCHEN group was assigned to q1, so q1 goes from 0 to 1.
                _sut.Exposed_QueueLoadByQueueCodeMap[_q1.Code].Should().Be(1,
                    "Мы increment'нули кухонную очередь ровно один раз для itemA");

                // DRINKS: только B (cookingPlace = cookB)
                var drinksGroup = capturedGroups.Single(g => g.QueueTypeId == _typeDrinks.Id);
                drinksGroup.KitchenOrderItemInfos
                    .Select(i => i.Id)
                    .Should().BeEquivalentTo(
                        new[] { _itemB.Id },
                        "Для типа DRINKS по cooking place подходит только itemB");
                // q3 is the only queue whose TypeId is DRINKS, so the DRINKS group has no other
                // choice.
                drinksGroup.QueueData.Queue.Code.Should().Be(_q3.Code,
                    "Для типа DRINKS подходит только очередь q3");
                // Again one group raises the load by one, so q3 ends at 1.
                _sut.Exposed_QueueLoadByQueueCodeMap[_q3.Code].Should().Be(1,
                    "мы increment'нули очередь q3 ровно один раз");
            }
        }

        /// <summary>
        /// Skipped, so xUnit reports it without running it. The running test
        /// KeepsLoadsUntilClearedFromOutside expects the opposite: loads survive the close until
        /// they are cleared explicitly.
        /// </summary>
        [Fact(Skip = "Переделана обработка закрытого заказа, теперь она приходит извне в метод")]
        public void BalanceExistingKitchenOrder_OrderClosed_DecrementsAllLoadsAndClearsCache()
        {
            // Initial balance to "prime" the load
            _sut.Balance(_eventContext,
                _bumpContext,
                _orderContext);

            // Now set the "closed" status and re-balance
            var closedContext = new OrderContext(
                orderId: _orderContext.OrderId,
                kitchenOrderId: _orderContext.KitchenOrderId,
                orderNumber: _orderContext.OrderNumber,
                orderStatus: OrderStatus.Closed,
                state: _orderContext.State,
                originName: _orderContext.SourceName,
                isPaymentProcessed: _orderContext.IsPaymentProcessed,
                skipCar: _orderContext.SkipCar,
                paymentTypeIds: _orderContext.PaymentTypeIds,
                orderTypeId: _orderContext.OrderTypeId,
                kitchenProcessingStatus: _orderContext.KitchenProcessingStatus,
                kitchenItems: _orderContext.KitchenItems,
                savedDeletedItems: _orderContext.SavedDeletedItems
            );

            // The second call reuses the kitchen order id, so it addresses the result cached by
            // the first call.
            _sut.Balance(_eventContext,
                _bumpContext,
                closedContext);

            using (new AssertionScope())
            {
                // These three checks describe zero loads after a close, which only holds for the
                // skipped behaviour.
                _sut.Exposed_QueueLoadByQueueCodeMap[_q1.Code].Should().Be(0, $"Для {_typeKitchen} нагрузка должна была стать 0 при закрытии заказа");
                _sut.Exposed_QueueLoadByQueueCodeMap[_q2.Code].Should().Be(0, $"Для {_typeService} нагрузка должна была стать 0 при закрытии заказа");
                _sut.Exposed_QueueLoadByQueueCodeMap[_q3.Code].Should().Be(0, $"Для {_typeDrinks} нагрузка должна была стать 0 при закрытии заказа");
            }
        }

        /// <summary>
        /// Closing an order through Balance must keep its queues and loads. Only
        /// ClearClosedOrderBalanceData releases them, so the test checks state both before and
        /// after that call.
        /// </summary>
        [Fact]
        public void BalanceExistingKitchenOrder_OrderClosed_KeepsLoadsUntilClearedFromOutside()
        {
            _sut.Balance(_eventContext, _bumpContext, _orderContext);
            // The same order and kitchen order ids as the first balance, with only the status
            // changed to Closed. The positional arguments follow the constructor order used by the
            // named version in the other tests.
            var closedContext = new OrderContext(_orderContext.OrderId, _orderContext.KitchenOrderId,
                _orderContext.OrderNumber, OrderStatus.Closed, _orderContext.State, _orderContext.SourceName,
                _orderContext.IsPaymentProcessed, _orderContext.SkipCar, _orderContext.PaymentTypeIds,
                _orderContext.OrderTypeId, _orderContext.KitchenProcessingStatus, _orderContext.KitchenItems,
                _orderContext.SavedDeletedItems);

            // Item4 of the tuple that Balance returns is the queue context. Three entries in
            // QueuesByQueueTypes mean none of the KITCHEN, SERVICE or DRINKS groups gave up its
            // queue on close.
            var queueContext = _sut.Balance(_eventContext, _bumpContext, closedContext).Item4;

            queueContext.QueuesByQueueTypes.Should().HaveCount(3, "закрытый заказ сохраняет свои очереди");
            // q1 still holds the 1 from the first balance. Rebalancing a closed order releases
            // nothing.
            _sut.Exposed_QueueLoadByQueueCodeMap[_q1.Code].Should().Be(1);

            // Keyed by the kitchen order id, which is also the key of the cached result map. The
            // correlation id comes from the shared event context.
            _sut.ClearClosedOrderBalanceData(_orderContext.KitchenOrderId, _eventContext.CorrelationId);

            // Every value left in the map must be 0. q1, q2 and q3 each drop from 1, while q4
            // never received load.
            _sut.Exposed_QueueLoadByQueueCodeMap.Values.Should().AllBeEquivalentTo(0);
            // Clearing also removes the cached result, so a later balance of this kitchen order
            // would start without one.
            _sut.Exposed_BalanceResultByKitchenOrderIdMap.Should().NotContainKey(_orderContext.KitchenOrderId);
        }

        /// <summary>
        /// Skipped and never run. Finishing every item no longer releases loads or the cache, which
        /// the partial-completion test reflects by still checking the cache.
        /// </summary>
        [Fact(Skip = "Теперь, когда все итемы приготовлены, нагрузка не уменьшается и кеш не чистится")]
        public void BalanceExistingKitchenOrder_AllItemsFinished_DecrementsAllLoadsAndClearsCache()
        {
            _sut.Balance(_eventContext,
                _bumpContext,
                _orderContext);

            // ChangeItemState rebuilds an item with the same Id and every field copied except the
            // new processing status, because the item is rebuilt rather than changed in place.
            var finishedItemA = ChangeItemState(_itemA, KitchenOrderItemProcessingStatus.Processed);
            var finishedItemB = ChangeItemState(_itemB, KitchenOrderItemProcessingStatus.Served);
            var finishedItemC = ChangeItemState(_itemC, KitchenOrderItemProcessingStatus.Processed);

            // Only kitchenItems differs from the original context. Order status and kitchen order
            // id are copied, so this is an update of the same cached order.
            var finishedContext = new OrderContext(
                orderId: _orderContext.OrderId,
                kitchenOrderId: _orderContext.KitchenOrderId,
                orderNumber: _orderContext.OrderNumber,
                orderStatus: _orderContext.OrderStatus,
                state: _orderContext.State,
                originName: _orderContext.SourceName,
                isPaymentProcessed: _orderContext.IsPaymentProcessed,
                skipCar: _orderContext.SkipCar,
                paymentTypeIds: _orderContext.PaymentTypeIds,
                orderTypeId: _orderContext.OrderTypeId,
                kitchenProcessingStatus: _orderContext.KitchenProcessingStatus,
                kitchenItems: [finishedItemA, finishedItemB, finishedItemC],
                savedDeletedItems: []
            );

            // All three items are Processed or Served here, so every group would count as
            // finished.
            _sut.Balance(_eventContext,
                _bumpContext,
                finishedContext);

            using (new AssertionScope())
            {
                _sut.Exposed_QueueLoadByQueueCodeMap[_q1.Code].Should().Be(0,
                    "После полной готовности позиций для Kitchen нагрузка должна обнулиться");
                _sut.Exposed_QueueLoadByQueueCodeMap[_q2.Code].Should().Be(0,
                    "После полной готовности позиций для Service нагрузка должна обнулиться");
                _sut.Exposed_QueueLoadByQueueCodeMap[_q3.Code].Should().Be(0,
                    "После полной готовности позиций для Drinks нагрузка должна обнулиться");
            }
        }

        /// <summary>
        /// Skipped and never run. The name and assertions describe loads being released when all
        /// items are deleted.
        /// </summary>
        [Fact(Skip = "Теперь, когда все итемы удалены, нагрузка не уменьшается и кеш не чистится")]
        public void BalanceExistingKitchenOrder_AllItemsDeleted_DecrementsAllLoadsAndClearsCache()
        {
            _sut.Balance(_eventContext, _bumpContext, _orderContext);

            // DeletedKitchenItem pairs an item id with a status. The context below moves all three
            // ids from kitchenItems into savedDeletedItems.
            var deletedA = new DeletedKitchenItem(_itemA.Id,
                KitchenOrderItemProcessingStatus.Idle);
            var deletedB = new DeletedKitchenItem(_itemB.Id, KitchenOrderItemProcessingStatus.Idle);
            var deletedC = new DeletedKitchenItem(_itemC.Id, KitchenOrderItemProcessingStatus.Idle);

            var deletedContext = new OrderContext(
                orderId: _orderContext.OrderId,
                kitchenOrderId: _orderContext.KitchenOrderId,
                orderNumber: _orderContext.OrderNumber,
                orderStatus: _orderContext.OrderStatus,
                state: _orderContext.State,
                originName: _orderContext.SourceName,
                isPaymentProcessed: _orderContext.IsPaymentProcessed,
                skipCar: _orderContext.SkipCar,
                paymentTypeIds: _orderContext.PaymentTypeIds,
                orderTypeId: _orderContext.OrderTypeId,
                kitchenProcessingStatus: _orderContext.KitchenProcessingStatus,
                kitchenItems: [],
                savedDeletedItems: [deletedA, deletedB, deletedC]);

            // The rebalance sees an empty item list and three saved deletions under the same
            // kitchen order id.
            _sut.Balance(_eventContext,
                _bumpContext,
                deletedContext);

            using (new AssertionScope())
            {
                _sut.Exposed_QueueLoadByQueueCodeMap[_q1.Code].Should().Be(0,
                    "После удаления позиций для Kitchen нагрузка должна обнулиться");
                _sut.Exposed_QueueLoadByQueueCodeMap[_q2.Code].Should().Be(0,
                    "После удаления позиций для Service нагрузка должна обнулиться");
                _sut.Exposed_QueueLoadByQueueCodeMap[_q3.Code].Should().Be(0,
                    "После удаления позиций для Drinks нагрузка должна обнулиться");
            }
        }

        /// <summary>
        /// Finishing some items must release exactly the groups whose items are all done, while the
        /// order stays cached as long as any group is open.
        /// </summary>
        [Fact]
        public void BalanceExistingKitchenOrder_PartialGroupsCompletion_AdjustsLoadsAndKeepsCache()
        {
            // The first balance sets q1, q2 and q3 to 1 each, as in the positive scenario.
            _sut.Balance(_eventContext,
                _bumpContext,
                _orderContext);

            // A becomes Processed and B becomes Served while C stays Idle. The test expects both
            // of those statuses to finish a group.
            var modifiedItemA = ChangeItemState(_itemA, KitchenOrderItemProcessingStatus.Processed);
            var modifiedItemB = ChangeItemState(_itemB, KitchenOrderItemProcessingStatus.Served);

            // Keeps the original _itemC instance and the same kitchen order id, so only A and B
            // changed since the cached balance.
            var partialContext = new OrderContext(
                orderId: _orderContext.OrderId,
                kitchenOrderId: _orderContext.KitchenOrderId,
                orderNumber: _orderContext.OrderNumber,
                orderStatus: _orderContext.OrderStatus,
                state: _orderContext.State,
                originName: _orderContext.SourceName,
                isPaymentProcessed: _orderContext.IsPaymentProcessed,
                skipCar: _orderContext.SkipCar,
                paymentTypeIds: _orderContext.PaymentTypeIds,
                orderTypeId: _orderContext.OrderTypeId,
                kitchenProcessingStatus: _orderContext.KitchenProcessingStatus,
                kitchenItems: [modifiedItemA, modifiedItemB, _itemC],
                savedDeletedItems: []
            );

            // After this call, KITCHEN (A only) and DRINKS (B only) are complete, while SERVICE
            // still contains the Idle C.
            _sut.Balance(_eventContext,
                _bumpContext,
                partialContext
            );

            using (new AssertionScope())
            {
                // Группа Kitchen (itemA) завершена  → её нагрузка упала в 0
                _sut.Exposed_QueueLoadByQueueCodeMap[_q1.Code].Should().Be(0,
                    "Kitchen-группа (itemA) должна быть завершена → нагрузка снята");

                // Группа Drinks (itemB) завершена → её нагрузка упала в 0
                _sut.Exposed_QueueLoadByQueueCodeMap[_q3.Code].Should().Be(0,
                    "Drinks-группа (itemB) должна быть завершена → нагрузка снята");

                // The SERVICE group holds A, B and C, so one unfinished item keeps the whole group
                // open and q2 at 1, the value from the first balance.
                _sut.Exposed_QueueLoadByQueueCodeMap[_q2.Code].Should().Be(1,
                    "Service-группа (itemA, itemB, itemC) НЕ завершена, т.к. itemC остался незавершённым → нагрузка остаётся");

                // The cache entry survives because one group is still open, in contrast with the
                // explicit clear in the closed-order test.
                _sut.Exposed_BalanceResultByKitchenOrderIdMap.Should().ContainKey(
                    _orderContext.KitchenOrderId,
                    "Service-группа ещё не завершена, заказ должен оставаться в кэше");

                // The value is typed as IBalanceResult, so it is cast to read the per-group state.
                var cachedResult = _sut.Exposed_BalanceResultByKitchenOrderIdMap[_orderContext.KitchenOrderId];

                // The test expects the by-order balancer to cache ByOrderBalanceResult. With "as",
                // any other result type gives null.
                var cachedByOrder = cachedResult as ByOrderBalanceResult;
                cachedByOrder.Should().NotBeNull();

                // Each cached group is found by its queue type Id. Single also asserts that there
                // is exactly one group per type.
                var kitchenCached = cachedByOrder.KitchenOrderItemGroups
                    .Single(g => g.QueueTypeId == _typeKitchen.Id);
                // IsFinished matches the zero load on q1 checked above.
                kitchenCached.IsFinished.Should().BeTrue("Kitchen-группа завершена (itemA обработан)");

                var drinksCached = cachedByOrder.KitchenOrderItemGroups
                    .Single(g => g.QueueTypeId == _typeDrinks.Id);
                drinksCached.IsFinished.Should().BeTrue("Drinks-группа завершена (itemB обработан)");

                var serviceCached = cachedByOrder.KitchenOrderItemGroups
                    .Single(g => g.QueueTypeId == _typeService.Id);
                // The only open group, which matches q2 staying at 1.
                serviceCached.IsFinished.Should()
                    .BeFalse("Service-группа не завершена, так как itemC остался незавершённым");
            }
        }

        /// <summary>
        /// Merging a group that is already finished into a result that lacks its queue type must
        /// not create load for the group's queue.
        /// </summary>
        [Fact]
        public void BalanceResultMerge_FinishedGroupOfNewQueueType_AddsNoQueueLoad()
        {
            // A DRINKS group with no items that points at q3, marked finished by Finish before the
            // merge.
            var finishedGroup = new KitchenOrderItemGroupsByOrderBalanceInfo(_typeDrinks.Id, _typeDrinks.Code, [], new QueueData(_q3, 1), true);
            finishedGroup.Finish();
            // Starts from an empty result, so any q3 entry in the load result could only come from
            // the merged group.
            var result = new ByOrderBalanceResult([]);

            result.Merge(new ByOrderBalanceResult([finishedGroup]));

            // GetQueueLoadResult is keyed by queue code, so q3's code 30 must be absent, not
            // merely zero.
            result.GetQueueLoadResult().QueueLoadByCode.Should().NotContainKey(_q3.Code);
        }

#region ___________________ Helper methods ___________________

        /// <summary>
        /// <para>Создает конфигурацию плагина и заказ для тестовых целей</para>
        /// <para> Конфигурация:</para>
        /// <para> Три типа очередей: Kitchen, Service, Drinks.</para>
        /// <para> Кухня - очереди q1 и q4, доступные в местах cookA (в q4 место cookA запрещено).</para>
        /// <para> Service - одна очередь, доступная в любых местах.</para>
        /// <para> Drinks - одна очередь, доступная в местах cookB.</para>
        /// <para> Заказ:</para>
        /// <para> Содержит три позиции: A с местом готовки cookA, B с местом готовки cookB,</para>
        /// <para> C с произвольным местом готовки.</para>
        /// </summary>
        private void CreateTestConfigurationAndOrder()
        {
            // New Guids for every test instance, so the cooking places differ between tests.
            var cookA = Guid.NewGuid();
            var cookB = Guid.NewGuid();
            // cookRandom appears in no CookingPlaces list. Item C therefore reaches only SERVICE,
            // through UseAllCookingPlaces.
            var cookRandom = Guid.NewGuid();

            // Queues link to a type through Queue.TypeId matching this Id, and the assertions find
            // groups by the same Id.
            _typeKitchen = new QueueType()
            {
                Id = "KITCHEN",
                Code = 1,
                UseAllCookingPlaces = false,
                CookingPlaces = [cookA]
            };

            // With no CookingPlaces list, UseAllCookingPlaces is the only thing that lets items
            // into SERVICE.
            _typeService = new QueueType()
            {
                Id = "SERVICE",
                Code = 2,
                UseAllCookingPlaces = true,
            };

            _typeDrinks = new QueueType()
            {
                Id = "DRINKS",
                Code = 3,
                UseAllCookingPlaces = false,
                CookingPlaces = [cookB]
            };

            // An empty RestrictedProductionPlaces list means q2 blocks no cooking place, so it can
            // take every item SERVICE admits.
            _q2 = new Queue()
            {
                Id = "q2",
                Code = 20,
                TypeId = _typeService.Id,
                IsActive = true,
                RestrictedProductionPlaces = [],
            };
            // q3 is the single DRINKS queue and restricts nothing, so item B always lands here.
            _q3 = new Queue()
            {
                Id = "q3",
                Code = 30,
                TypeId = _typeDrinks.Id,
                IsActive = true,
                RestrictedProductionPlaces = []
            };
            // q1 restricts nothing and is the only KITCHEN queue open to cookA.
            _q1 = new Queue()
            {
                Id = "q1",
                Code = 10,
                TypeId = _typeKitchen.Id,
                IsActive = true,
                RestrictedProductionPlaces = [],
            };
            // q4 is the second KITCHEN queue but restricts cookA, the only place KITCHEN accepts,
            // so no item of this order can be placed here and its load never rises.
            _q4 = new Queue()
            {
                Id = "q4",
                Code = 40,
                TypeId = _typeKitchen.Id,
                IsActive = true,
                RestrictedProductionPlaces = [cookA],
            };

            // One group holds all four queues and has no Sources. It is passed, together with the
            // three types, to PluginConfigurationHelper.Create.
            var qGroup = new QueueGroup
            {
                Code = 100,
                Sources = [],
                Queues = [_q1, _q2, _q3, _q4]
            };

            _pluginConfiguration = PluginConfigurationHelper.Create(
                queueGroups: [qGroup],
                queueTypes: [_typeKitchen, _typeService, _typeDrinks]);

            // Returns the same configuration object on every call, so Balance calls within a test
            // all see one configuration.
            _configurationManagerMock
                .Setup(m => m.GetConfiguration())
                .Returns(_pluginConfiguration);

            // Позиция A: место готовки кухни; ожидаем очереди Kitchen и Service
            _itemA = CreateKitchenOrderItem(status: KitchenOrderItemProcessingStatus.Idle, cookingPlace: cookA);
            // Позиция B: место готовки бара; ожидаем очереди Drinks и Service
            _itemB = CreateKitchenOrderItem(status: KitchenOrderItemProcessingStatus.Idle, cookingPlace: cookB);
            // Позиция C: произвольное место готовки; ожидаем только очередь Service
            _itemC = CreateKitchenOrderItem(status: KitchenOrderItemProcessingStatus.Idle, cookingPlace: cookRandom);

            // CreateOrderContext gives a New, ReadyForCooking order with fresh order and kitchen
            // order ids, an empty source and no saved deletions. Its items parameter is a params
            // array, passed here by name.
            _orderContext = CreateOrderContext(items: [_itemA, _itemB, _itemC]);
            // The event context holds a KitchenOrderMock, no order and a fresh CorrelationId,
            // which is reused when clearing a closed order.
            _eventContext = CreateEventContext();
            // The bump context is filled with AutoFixture values, and no assertion depends on
            // them.
            _bumpContext = CreateBumpContext();
        }

        /// <summary>
        /// Создаёт OrderContext с заданным источником и набором KitchenOrderItem.
        /// </summary>
        private static OrderContext CreateOrderContext(
            string? source = null,
            DeletedKitchenItem[]? savedDeletedItems = null,
            params KitchenOrderItem[] items)
            => new OrderContext(
                orderId: Guid.NewGuid(),
                kitchenOrderId: Guid.NewGuid(),
                orderNumber: TestHelper.Fixture.Create<int>(),
                orderStatus: OrderStatus.New,
                state: KitchenOrderState.ReadyForCooking,
                originName: source ?? string.Empty,
                isPaymentProcessed: false,
                skipCar: false,
                paymentTypeIds: Array.Empty<Guid>(),
                orderTypeId: null,
                kitchenProcessingStatus: KitchenOrderProcessingStatus.NotOrdered,
                kitchenItems: items,
                savedDeletedItems: savedDeletedItems ?? []);

        /// <summary>
        /// Создаёт EventContext с моком кухонного заказа и без заказа.
        /// </summary>
        private static EventContext CreateEventContext()
            => new(
                correlationId: Guid.NewGuid(),
                kitchenOrder: new KitchenOrderMock(),
                order: null);

        /// <summary>
        /// Генерирует новый BumpContext
        /// </summary>
        private BumpContext CreateBumpContext() =>
            new BumpContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<bool>(),
                TestHelper.Fixture.Create<string>());

        /// <summary>
        /// Создаёт KitchenOrderItem с идентификатором, продуктом и статусом обработки.
        /// </summary>
        private static KitchenOrderItem CreateKitchenOrderItem(
            KitchenOrderItemProcessingStatus? status = null,
            Guid? cookingPlace = null)
            => new KitchenOrderItem(
                id: TestHelper.Fixture.Create<Guid>(),
                kitchenParentId: TestHelper.Fixture.Create<Guid>(),
                productName: TestHelper.Fixture.Create<string>(),
                productId: TestHelper.Fixture.Create<Guid>(),
                processingStatus: status ?? TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus>(),
                cookingPlaceId: cookingPlace ?? TestHelper.Fixture.Create<Guid>(),
                amount: TestHelper.Fixture.Create<decimal>(),
                deleted: TestHelper.Fixture.Create<bool>(),
                isModifier: TestHelper.Fixture.Create<bool>(),
                amountIndependent: TestHelper.Fixture.Create<bool>(),
                isSeparate: TestHelper.Fixture.Create<bool>());

        /// <summary>
        /// Создаёт копию KitchenOrderItem с изменённым processingStatus.
        /// </summary>
        private static KitchenOrderItem ChangeItemState(
            KitchenOrderItem item,
            KitchenOrderItemProcessingStatus status) =>
            new(
                id: item.Id,
                kitchenParentId: item.ParentId,
                productName: item.ProductName,
                productId: item.ProductId,
                processingStatus: status,
                cookingPlaceId: item.CookingPlaceId,
                amount: item.Amount,
                deleted: item.Deleted,
                isModifier: item.IsModifier,
                amountIndependent: item.AmountIndependentOfParentAmount,
                isSeparate: item.IsSeparate);

        /// <summary>
        /// Подкласс ByOrderBalancer, который «захватывает» группы позиций, распределённые по очередям.
        /// </summary>
        private class CaptureByOrderBalancer : TestableByOrderBalancer
        {
            /// <summary>
            /// Захваченные группы позиций кухни по итогам балансировки
            /// </summary>
            public List<KitchenOrderItemGroupsByOrderBalanceInfo> CapturedGroups { get; } = [];

            /// <summary>
            /// Конструктор для тестового балансировочного класса.
            /// Передаёт моковые зависимости в базовый ByOrderBalancer.
            /// </summary>
            public CaptureByOrderBalancer(
                IPluginLogger logger,
                IConfigurationManager config,
                IBalanceResultRepository balanceResultRepository)
                : base(logger, config, balanceResultRepository) { }

            /// <summary>
            /// Переопределённый метод балансировки по текущей нагрузке очередей.
            /// Вызывает базовую реализацию, копирует список KitchenOrderItemGroupsByOrderBalanceInfo
            /// в CapturedGroups и возвращает тот же результат.
            /// </summary>
            protected override IBalanceResult BalanceItemsByCurrentQueueLoad(
                IEnumerable<KitchenOrderItemPreliminaryBalanceInfo> infos,
                BalanceDataSnapshot snapshot)
            {
                // Requires the base step to return ByOrderBalanceResult. With "as", any other type
                // yields null and the loop below throws.
                var byOrderResultPrelim = base.BalanceItemsByCurrentQueueLoad(infos, snapshot) as ByOrderBalanceResult;

                // Сохраняем распределение групп позиций по очередям
                foreach (var group in byOrderResultPrelim.KitchenOrderItemGroups)
                {
                    // Groups are appended on each call and never removed, so a test that balances
                    // twice sees the groups of both calls.
                    CapturedGroups.Add(group);
                }

                // Returns the base result unchanged, so capturing does not alter what Balance goes
                // on to do with it.
                return byOrderResultPrelim;
            }
        }

        /// <summary>
        /// Подкласс ByOrderBalancer, который экспонирует:
        /// словарь балансировок для заказов кухни
        /// и карту нагрузки по кодам очередей.
        /// </summary>
        private class TestableByOrderBalancer : ByOrderBalancer
        {
            /// <summary>
            /// Карта нагрузки по очередям: ключом выступает Queue.Code,
            /// значением является текущее количество позиций, назначенных в очередь.
            /// </summary>
            public ConcurrentDictionary<int, int> Exposed_QueueLoadByQueueCodeMap { get; }

            /// <summary>
            /// Словарь результатов балансировки кухонных заказов
            /// по идентификатору заказа кухни.
            /// </summary>
            public ConcurrentDictionary<Guid, IBalanceResult> Exposed_BalanceResultByKitchenOrderIdMap { get; }

            /// <summary>
            /// Reads the two private maps once, after the base constructor has run, and keeps their
            /// references for the assertions.
            /// </summary>
            public TestableByOrderBalancer(
                IPluginLogger logger,
                IConfigurationManager config,
                IBalanceResultRepository balanceResultRepository)
                : base(logger, config, balanceResultRepository)
            {
                // Получаем закрытые поля нагрузки очередей
                var loadMapField = typeof(Balancer).GetField("QueueLoadByQueueCodeMap",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // GetField is called on typeof(Balancer) because private fields declared by a base
                // class are not found through the derived type. If the field is renamed, GetField
                // returns null and this line throws when the balancer is built.
                Exposed_QueueLoadByQueueCodeMap = (ConcurrentDictionary<int, int>)loadMapField.GetValue(this);

                // Получаем закрытые поля результатов балансировки по заказам кухни
                var resultMapField = typeof(Balancer).GetField("BalanceResultByKitchenOrderIdMap",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // The property holds the dictionary instance present at construction. Reads see
                // its live contents, but a new dictionary assigned to the field later would not be
                // seen here.
                Exposed_BalanceResultByKitchenOrderIdMap =
                    (ConcurrentDictionary<Guid, IBalanceResult>)resultMapField.GetValue(this);
            }

            /// <summary>
            /// Переопределение, вызывающее базовую реализацию балансировки.
            /// </summary>
            protected override IBalanceResult BalanceItemsByCurrentQueueLoad(
                IEnumerable<KitchenOrderItemPreliminaryBalanceInfo> itemBalanceInfos,
                BalanceDataSnapshot balanceDataSnapshot) =>
                base.BalanceItemsByCurrentQueueLoad(itemBalanceInfos, balanceDataSnapshot);
        }

#endregion
    }
}
