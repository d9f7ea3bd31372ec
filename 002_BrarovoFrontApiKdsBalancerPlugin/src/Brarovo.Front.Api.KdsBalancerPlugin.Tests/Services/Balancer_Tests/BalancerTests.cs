/*
 * Unit tests for a kitchen-order balancer that spreads kitchen order items across configured
 * queues. Each test builds a plugin configuration with PluginConfigurationHelper and gives it to a
 * test subclass of the balancer through a mocked IConfigurationManager. It then calls Balance with
 * order, event and bump contexts and inspects what the subclass exposes: the map of queue load by
 * queue code, the map of balance result by kitchen order id, or the items and snapshots it
 * recorded. Raising ConfigurationChanged on the mock simulates a configuration change, which the
 * tests expect to prune queues and orders missing from the new configuration until Dispose
 * unsubscribes. Other tests cover how BalanceData indexes a configuration into lookup maps and how
 * BalanceDataSnapshot mirrors them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoFixture;
using FluentAssertions;
using FluentAssertions.Execution;
using Moq;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.BalanceResult;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;
using Xunit;
using Dto = Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using QueueContext = Brarovo.Front.Api.KdsBalancerPlugin.Models.Context.QueueContext;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services.Balancer_Tests
{
    /// <summary>
    /// xUnit creates a new instance of this class for every test, so the mocks and the default
    /// subject below are fresh each time and no balancer state carries over between tests.
    /// </summary>
    public sealed class BalancerTests
    {
        /// <summary>
        /// Shared mocks used by the default subject and by tests that build their own
        /// TestableBalancer. These tests raise ConfigurationChanged on the configuration mock, so a
        /// subject must be built from this mock to receive the event.
        /// </summary>
        private readonly Mock<IPluginLogger> _loggerMock = new();
        private readonly Mock<IConfigurationManager> _configurationManagerMock = new();
        private readonly Mock<IBalanceResultRepository> _balanceResultRepositoryMock = new();
        /// <summary>
        /// Default subject for the tests of single helpers (closed status, finished item, queue
        /// load). It is built over an empty configuration, so nothing in it depends on queues or
        /// queue types.
        /// </summary>
        private readonly TestableBalancer _sut;

        /// <summary>
        /// Sets up GetConfiguration before constructing the subject so that any read made during
        /// construction already sees the empty configuration data instead of Moq's default null.
        /// </summary>
        public BalancerTests()
        {
            _configurationManagerMock
                .Setup(m => m.GetConfiguration())
                .Returns(PluginConfigurationHelper.Create(configurationData: PluginConfigurationHelper.CreateEmptyConfigurationData()));

            // The subject is created last because it needs the already configured mock objects.
            _sut = new TestableBalancer(
                _loggerMock.Object,
                _configurationManagerMock.Object,
                _balanceResultRepositoryMock.Object);
        }

        /// <summary>
        /// Only Closed and Deleted count as a closed order; New and Bill stay open and keep being
        /// balanced.
        /// </summary>
        [Theory]
        [InlineData(OrderStatus.Closed, true)]
        [InlineData(OrderStatus.Deleted, true)]
        [InlineData(OrderStatus.New, false)]
        [InlineData(OrderStatus.Bill, false)]
        public void OrderIsClosed_ShouldReturnExpected(OrderStatus status, bool expected)
        {
            var result = _sut.Exposed_OrderIsClosed(status);
            result.Should().Be(expected);
        }

        /// <summary>
        /// Both Finished and FinishedNotCooked count as finished, while every in-progress or
        /// pending status (NotCooked, Ready, Cooking, Shown, OnCreation) does not.
        /// </summary>
        [Theory]
        [InlineData(KitchenOrderItemProcessingStatus.Finished, true)]
        [InlineData(KitchenOrderItemProcessingStatus.FinishedNotCooked, true)]
        [InlineData(KitchenOrderItemProcessingStatus.NotCooked, false)]
        [InlineData(KitchenOrderItemProcessingStatus.Ready, false)]
        [InlineData(KitchenOrderItemProcessingStatus.Cooking, false)]
        [InlineData(KitchenOrderItemProcessingStatus.Shown, false)]
        [InlineData(KitchenOrderItemProcessingStatus.OnCreation, false)]
        public void IsItemFinished_ShouldReturnExpected(
            KitchenOrderItemProcessingStatus status,
            bool expected)
        {
            // CanBeBalanced and the cooking place are fixed so that ProcessingStatus is the only
            // input that varies between cases.
            var data = new KitchenOrderItemInfo
            {
                Id = Guid.NewGuid(),
                ProcessingStatus = status,
                CanBeBalanced = true,
                CookingPlace = Guid.NewGuid()
            };

            bool result = _sut.Exposed_IsItemFinished(data);
            result.Should().Be(expected);
        }

        /// <summary>
        /// Checks that queue load is clamped at zero instead of going negative.
        /// </summary>
        [Fact]
        public void IncrementAndDecrementQueueLoad_ShouldWorkAndNotGoNegative()
        {
            // AutoFixture fills the queue with arbitrary values; only its Code matters, because
            // load is looked up by queue code.
            Dto.Queue queueData = TestHelper.Fixture.Create<Dto.Queue>();

            // Trace: load goes 0 → 1 → 2 on the increments, then 1 → 0 on two decrements, and the
            // third decrement must leave it at 0 rather than -1.
            _sut.Exposed_IncrementQueueLoad(queueData);
            _sut.Exposed_IncrementQueueLoad(queueData);
            _sut.Exposed_DecrementQueueLoad(queueData);
            _sut.Exposed_DecrementQueueLoad(queueData);
            _sut.Exposed_DecrementQueueLoad(queueData);

            _sut.ExposedGetQueueLoad(queueData.Code).Should().Be(0, "Не должна быть ниже нуля");
        }

        /// <summary>
        /// With no queue types and no queues in the configuration, balancing must produce no target
        /// queue and must leave both internal maps untouched.
        /// </summary>
        [Fact]
        public void BalanceNewKitchenOrder_ReturnsEmpty_WhenNoApplicableQueueTypes()
        {
            // Null queues, queue types and terminals give BalanceData nothing to index, so no
            // queue type can match the item.
            var config = PluginConfigurationHelper.Create(queues: null, queueTypes: null, useTerminals:null);

            // A NotCooked status is passed explicitly because a random status could be Finished,
            // and that would change the path taken.
            var orderContext = CreateOrderContext(
                items: CreateKitchenOrderItem(
                    status: KitchenOrderItemProcessingStatus.NotCooked));

            var e = CreateEventContext();
            var bump = CreateBumpContext();

            var sut = CreateCaptureSut(SetupPluginConfigurationMock(config));

            // Balance returns a tuple whose fourth element is the chosen QueueContext; the other
            // elements are not checked here.
            var result = sut.Balance(e, bump, orderContext);

            // AssertionScope gathers every failed assertion in the block and reports them together
            // instead of stopping at the first.
            using var scope = new AssertionScope();
            result.Item4.Should().Be(QueueContext.Empty);
            // An empty result must not be cached and must not add load to any queue.
            sut.Exposed_BalanceResultByKitchenOrderIdMap.Should().BeEmpty();
            sut.Exposed_QueueLoadByQueueCodeMap.Should().BeEmpty();
        }

        /// <summary>
        /// A queue type exists and accepts every cooking place, but no queue is configured for it,
        /// so the item has nowhere to go and the result must again be empty with no state change.
        /// </summary>
        [Fact]
        public void BalanceNewKitchenOrder_ReturnsEmpty_WhenNoQueuesForTypes()
        {
            var config = PluginConfigurationHelper.Create(
                queues: null,
                queueTypes:
                [
                    new Dto.QueueType { Id = "type1", Code = 1, UseAllCookingPlaces = true }
                ]
                , useTerminals:null);

            var orderContext = CreateOrderContext(
                items: CreateKitchenOrderItem(
                    status: KitchenOrderItemProcessingStatus.NotCooked));

            var e = CreateEventContext();
            var bump = CreateBumpContext();

            var sut = CreateCaptureSut(SetupPluginConfigurationMock(config));

            var result = sut.Balance(e, bump, orderContext);

            using var scope = new AssertionScope();
            result.Item4.Should().Be(QueueContext.Empty);
            sut.Exposed_BalanceResultByKitchenOrderIdMap.Should().BeEmpty();
            sut.Exposed_QueueLoadByQueueCodeMap.Should().BeEmpty();
        }

        /// <summary>
        /// The queue type lists the item's cooking place, but the only queue of that type lists the
        /// same place in RestrictedProductionPlaces. The test expects the restriction to remove
        /// that queue, leaving the item with no queue and so not balanceable.
        /// </summary>
        [Fact]
        public void BalanceNewKitchenOrder_NoItemsThatCanBeBalanced_After_GetApplicableQueuesForOrderItems()
        {
            var cookingPlace = Guid.NewGuid();

            var config = PluginConfigurationHelper.Create(
                queues:
                [
                    new Dto.QueueGroup()
                    {
                        Code = 1,
                        Queues =
                        [
                            new Dto.Queue()
                            {
                                Code = 1,
                                Id = string.Empty,
                                TypeId = "type1",
                                IsActive = true,
                                RestrictedProductionPlaces = [cookingPlace]
                            }
                        ]
                    }
                ],
                queueTypes:
                [
                    new Dto.QueueType()
                    {
                        Id = "type1",
                        Code = 1,
                        UseAllCookingPlaces = false,
                        CookingPlaces = [cookingPlace]
                    }
                ]
                , useTerminals:null);

            var orderContext = CreateOrderContext(
                items: CreateKitchenOrderItem(
                    status: KitchenOrderItemProcessingStatus.NotCooked,
                    cookingPlace: cookingPlace));

            var e = CreateEventContext();
            var bump = CreateBumpContext();

            var sut = CreateCaptureSut(SetupPluginConfigurationMock(config));

            var result = sut.Balance(e, bump, orderContext);

            // CapturedItems holds the preliminary per-item info that the capturing subclass
            // recorded during Balance; every entry must have CanBeBalanced false.
            sut.CapturedItems.All(item => !item.CanBeBalanced).Should().BeTrue();
        }

        /// <summary>
        /// Here the cooking place matches and the queue has no restrictions, but the only group
        /// lists source "src" while the order comes from "source". The test expects the group to be
        /// skipped for that order, so no item can be balanced.
        /// </summary>
        [Fact]
        public void BalanceNewKitchenOrder_NoItemsThatCanBeBalanced_After_GetApplicableQueuesByQueueGroupSources()
        {
            var cookingPlace = Guid.NewGuid();

            var config = PluginConfigurationHelper.Create(
                queues:
                [
                    new Dto.QueueGroup()
                    {
                        Code = 1,
                        Sources = ["src"],
                        Queues =
                        [
                            new Dto.Queue()
                            {
                                Code = 1,
                                Id = string.Empty,
                                TypeId = "type1",
                                IsActive = true,
                                RestrictedProductionPlaces = []
                            }
                        ]
                    }
                ],
                queueTypes:
                [
                    new Dto.QueueType()
                    {
                        Id = "type1",
                        Code = 1,
                        UseAllCookingPlaces = true,
                        CookingPlaces = [cookingPlace]
                    }
                ]
                , useTerminals:null);

            var orderContext = CreateOrderContext(
                source: "source",
                items: CreateKitchenOrderItem(
                    status: KitchenOrderItemProcessingStatus.NotCooked,
                    cookingPlace: cookingPlace));

            var e = CreateEventContext();
            var bump = CreateBumpContext();

            var sut = CreateCaptureSut(SetupPluginConfigurationMock(config));

            var result = sut.Balance(e, bump, orderContext);

            sut.CapturedItems.All(item => !item.CanBeBalanced).Should().BeTrue();
        }

        /// <summary>
        /// Positive path: an unrestricted queue in a group without sources, whose type accepts
        /// every cooking place. The test expects the item to be balanceable and the result to be
        /// cached under the kitchen order id.
        /// </summary>
        [Fact]
        public void BalanceNewKitchenOrder_PositivePath_CachesResult_And_CallsBalanceItems()
        {
            var cookingPlace = Guid.NewGuid();

            var config = PluginConfigurationHelper.Create(
                queues:
                [
                    new Dto.QueueGroup()
                    {
                        Code = 1,
                        Queues =
                        [
                            new Dto.Queue()
                            {
                                Code = 5,
                                Id = "11111111-1111-1111-1111-111111111111",
                                TypeId = "type1",
                                IsActive = true,
                                RestrictedProductionPlaces = []
                            }
                        ]
                    }
                ],
                queueTypes:
                [
                    new Dto.QueueType()
                    {
                        Id = "type1",
                        Code = 1,
                        UseAllCookingPlaces = true,
                        CookingPlaces = [cookingPlace]
                    }
                ]
                , useTerminals:null);

            Dto.KitchenOrderItem item = CreateKitchenOrderItem(
                status: KitchenOrderItemProcessingStatus.NotCooked,
                cookingPlace: cookingPlace);

            OrderContext orderContext = CreateOrderContext(items: item);
            var e = CreateEventContext();
            var bump = CreateBumpContext();

            var sut = CreateCaptureSut(SetupPluginConfigurationMock(config));

            // Only the fourth tuple element, the QueueContext, is kept; the assertions look at
            // captured state instead.
            QueueContext result = sut.Balance(e, bump, orderContext).Item4;

            using (new AssertionScope())
            {
                // Exactly one preliminary item must be captured, and it must copy the order item's
                // id, cooking place and status.
                KitchenOrderItemPreliminaryBalanceInfo capturedItem = sut.CapturedItems.Single();
                capturedItem.Id.Should().Be(item.Id);
                capturedItem.CookingPlace.Should().Be(item.CookingPlaceId);
                capturedItem.ProcessingStatus.Should().Be(item.ProcessingStatus);
                capturedItem.CanBeBalanced.Should().BeTrue();
                // A successful balance must store its result under the order's KitchenOrderId in
                // the result map.
                sut.Exposed_BalanceResultByKitchenOrderIdMap
                    .ContainsKey(orderContext.KitchenOrderId)
                    .Should()
                    .BeTrue();
            }
        }

        /// <summary>
        /// Two items at different cooking places are matched against two queue types. The test pins
        /// down which queue types and which queues each item may use.
        /// </summary>
        [Fact]
        public void BalanceNewKitchenOrder_PositiveScenario_CapturesCorrectAvailableQueues()
        {
            // Fixed ids keep the two cooking places distinct and easy to read in failure messages.
            var cookingPlaceKitchen = Guid.Parse("aaaaaaaa-aaaa-aaaa-aaaa-aaaaaaaaaaaa");
            var cookingPlaceKitchenLoad = Guid.Parse("bbbbbbbb-bbbb-bbbb-bbbb-bbbbbbbbbbbb");

            // The kitchen type accepts only cookingPlaceKitchen.
            var typeKitchen = new Dto.QueueType
            {
                Id = "kitchen",
                Code = 1,
                UseAllCookingPlaces = false,
                CookingPlaces = [cookingPlaceKitchen]
            };

            // The service type accepts every cooking place, so it should apply to both items.
            var typeService = new Dto.QueueType
            {
                Id = "service",
                Code = 2,
                UseAllCookingPlaces = true
            };

            // q1 is a kitchen queue with no restrictions, so it should be offered to the
            // kitchen-place item.
            var q1 = new Dto.Queue
            {
                Id = "1",
                Code = 10,
                TypeId = typeKitchen.Id,
                IsActive = true,
                RestrictedProductionPlaces = []
            };

            // q2 is the only service queue, so it should be offered to both items.
            var q2 = new Dto.Queue
            {
                Id = "2",
                Code = 20,
                TypeId = typeService.Id,
                IsActive = true,
                RestrictedProductionPlaces = []
            };

            // q3 is a kitchen queue that restricts cookingPlaceKitchen, so the test expects it to
            // be withheld from the very item its type would otherwise accept.
            var q3 = new Dto.Queue
            {
                Id = "3",
                Code = 30,
                TypeId = typeKitchen.Id,
                IsActive = true,
                RestrictedProductionPlaces = [cookingPlaceKitchen]
            };

            // A single group with an empty Sources list, which this test expects to serve an order
            // whose source is an empty string.
            var group = new Dto.QueueGroup
            {
                Code = 100,
                Queues =
                [
                    q1, q2, q3
                ],
                Sources = []
            };

            var config = PluginConfigurationHelper.Create(
                queues: [group],
                queueTypes: [typeKitchen, typeService]
                , useTerminals:null);

            // item1 sits at the kitchen cooking place; item2 sits at a place that no type lists
            // explicitly.
            Dto.KitchenOrderItem item1 = CreateKitchenOrderItem(
                status: KitchenOrderItemProcessingStatus.NotCooked,
                cookingPlace: cookingPlaceKitchen);

            Dto.KitchenOrderItem item2 = CreateKitchenOrderItem(
                status: KitchenOrderItemProcessingStatus.NotCooked,
                cookingPlace: cookingPlaceKitchenLoad);

            Dto.KitchenOrderItem[] items = [item1, item2];

            var orderContext = CreateOrderContext(items: items);
            var e = CreateEventContext();
            var bump = CreateBumpContext();

            var sut = CreateCaptureSut(SetupPluginConfigurationMock(config));

            QueueContext result = sut.Balance(e, bump, orderContext).Item4;

            using (new AssertionScope())
            {
                // Both items must be captured, whether or not they are balanceable.
                sut.CapturedItems.Should().HaveCount(items.Length);
                KitchenOrderItemPreliminaryBalanceInfo itemKitchen =
                    sut.CapturedItems.Single(i => i.Id == items[0].Id);
                // Expected for item1: both types apply, because the kitchen type lists its place
                // and the service type accepts all places.
                itemKitchen.AvailableQueuesByType.Select(a => a.QueueTypeId).OrderBy(id => id).Should()
                    .BeEquivalentTo(
                        [typeKitchen.Id, typeService.Id],
                        "Первой позиции соответствуют типы 'kitchen' и 'service'");
                // Within the kitchen type only q1 is left for item1, because q3 is removed by its
                // restriction.
                itemKitchen.AvailableQueuesByType.First(a => a.QueueTypeId == typeKitchen.Id).Queues.Should()
                    .ContainSingle().Which.Queue.Code
                    .Should().Be(q1.Code, "Для кухни, первому итему доступна одна очередь, эта очередь - q1");
                itemKitchen.AvailableQueuesByType.First(a => a.QueueTypeId == typeService.Id).Queues.Should()
                    .ContainSingle().Which.Queue.Code
                    .Should().Be(q2.Code, "Для кухни, первому итему доступна одна очередь, эта очередь - q2");

                // Expected for item2: only the service type applies, because the kitchen type does
                // not list item2's cooking place.
                KitchenOrderItemPreliminaryBalanceInfo itemService =
                    sut.CapturedItems.Single(i => i.Id == items[1].Id);
                itemService.AvailableQueuesByType
                    .Select(x => x.QueueTypeId).OrderBy(x => x).Should()
                    .BeEquivalentTo(
                        [typeService.Id],
                        "Второй позиции соответствуют тип 'service'");
                // The kitchen type must be absent altogether, not present with an empty queue
                // list, so FirstOrDefault returns null.
                itemService.AvailableQueuesByType.FirstOrDefault(a => a.QueueTypeId == typeKitchen.Id).Should()
                    .BeNull("Для второй позиции кухян недоступна");
                itemService.AvailableQueuesByType.First(a => a.QueueTypeId == typeService.Id)
                    .Queues.Should().ContainSingle().Which.Queue.Code
                    .Should()
                    .Be(q2.Code, "Для сервиса, второму итему доступна 1 очередь - q2");
            }
        }

        /// <summary>
        /// After a configuration change, load entries for queues that are gone and cached results
        /// that point at those queues must be removed.
        /// </summary>
        [Fact]
        public void OnConfigurationChanged_UpdatesCacheAndRemovesOldQueues()
        {
            const int code = 1;

            const string oldTypeId = "t";
            var oldQueueTypes = new List<Dto.QueueType>
            {
                new()
                {
                    Id = oldTypeId, Code = code, UseAllCookingPlaces = true
                }
            };

            PluginConfiguration config1 = PluginConfigurationHelper.Create(
                queues: new List<Dto.QueueGroup>
                {
                    new()
                    {
                        Queues = new List<Dto.Queue>
                        {
                            new()
                            {
                                Code = code, Id = "1", TypeId = oldTypeId, IsActive = true
                            }
                        }
                    }
                },
                oldQueueTypes
                , useTerminals:null);

            // Built from the shared mock so that the event raised below reaches this subject.
            var sut = new TestableBalancer(_loggerMock.Object, _configurationManagerMock.Object, _balanceResultRepositoryMock.Object);

            var orderId = Guid.NewGuid();
            // State is seeded directly: load 5 on queue code 1, and a cached result for orderId
            // that uses that queue.
            sut.Exposed_QueueLoadByQueueCodeMap.TryAdd(code, 5);
            sut.Exposed_BalanceResultByKitchenOrderIdMap[orderId] =
                new TestBalanceResult(new QueueByQueueType(oldTypeId,
                    new QueueData(new Dto.Queue
                    {
                        Code = code, Id = "1", TypeId = oldTypeId, IsActive = true
                    }, 0), code));

            // The default configuration is expected to contain no queue with code 1, so both
            // seeded entries should go stale.
            PluginConfiguration config2 = PluginConfigurationHelper.Create();

            // In Moq the lambda only identifies the event to raise, and the assigned null is
            // ignored. The handler receives the mock as sender and config2 in the event arguments.
            _configurationManagerMock.Raise(m => m.ConfigurationChanged += null!, _configurationManagerMock.Object,
                new ConfigurationChangedEventArgs(config2));

            using (new AssertionScope())
            {
                // The load entry for the removed queue code must be dropped.
                sut.Exposed_QueueLoadByQueueCodeMap.Should().NotContainKey(code,
                    "В новой конфигурации не было очереди, которую мы добавляли, поэтому данная очередь должна была быть удалена из словаря.");
                // The order whose result used the removed queue must be evicted from the result
                // cache.
                sut.Exposed_BalanceResultByKitchenOrderIdMap.Should().NotContainKey(orderId,
                    "В новой конфигурации не было очереди, которую мы добавляли, аона использовалась в результатах балансировки нашего заказа, поэтому заказ должен был быть удален из словаря");
            }
        }

        /// <summary>
        /// If an order used two queues and only one of them survives a configuration change, the
        /// whole order is dropped and its load must be released from the surviving queue too.
        /// </summary>
        [Fact]
        public void OnConfigurationChanged_OrderLosesOneOfItsQueues_ReleasesItsLoadOnTheOthers()
        {
            const string typeId = "t";
            var removed = new Dto.Queue { Code = 1, Id = "1", TypeId = typeId, IsActive = true };
            var kept = new Dto.Queue { Code = 2, Id = "2", TypeId = typeId, IsActive = true };
            var sut = new TestableBalancer(_loggerMock.Object, _configurationManagerMock.Object, _balanceResultRepositoryMock.Object);
            // Trace: both queues start at load 1, from the one order that uses them.
            sut.Exposed_IncrementQueueLoad(removed);
            sut.Exposed_IncrementQueueLoad(kept);
            // One cached result references both the removed queue and the kept queue.
            sut.Exposed_BalanceResultByKitchenOrderIdMap[Guid.NewGuid()] = new TestBalanceResult(new[]
            {
                new QueueByQueueType(typeId, new QueueData(removed, 0), 1),
                new QueueByQueueType(typeId, new QueueData(kept, 0), 1)
            });

            // The new configuration keeps only the queue named kept, with code 2.
            _configurationManagerMock.Raise(m => m.ConfigurationChanged += null!, _configurationManagerMock.Object,
                new ConfigurationChangedEventArgs(PluginConfigurationHelper.Create(
                    queues: new List<Dto.QueueGroup> { new() { Queues = new List<Dto.Queue> { kept } } })));

            // Evicting the order takes kept's load from 1 back to 0, even though kept is still
            // configured.
            sut.ExposedGetQueueLoad(kept.Code).Should().Be(0);
        }

        /// <summary>
        /// After Dispose, a raised ConfigurationChanged must no longer reach the balancer, so its
        /// maps stay as they were.
        /// </summary>
        [Fact]
        public void Dispose_UnsubscribesConfigurationChanged()
        {
            const int code = 1;
            var queueData = new Dto.Queue
            {
                Code = code, Id = "1", TypeId = "t", IsActive = true
            };

            var sut = new TestableBalancer(_loggerMock.Object, _configurationManagerMock.Object,
                _balanceResultRepositoryMock.Object);

            // Load on queue code 1 gives the assertion something that pruning would otherwise have
            // removed.
            sut.Exposed_IncrementQueueLoad(queueData);
            sut.Dispose();

            _configurationManagerMock.Raise(m => m.ConfigurationChanged += null!, _configurationManagerMock.Object,
                new ConfigurationChangedEventArgs(PluginConfigurationHelper.Create()));

            // The key surviving a change to a configuration without queue code 1 shows that the
            // handler was not called.
            sut.Exposed_QueueLoadByQueueCodeMap.Should().ContainKey(code,
                "Очередь должна бы была быть удалена из словаря, но так как, мы вызвали Dispose, то мы отписались от события и читска словарей не произошла.");
        }

        /// <summary>
        /// Checks each lookup map that BalanceData.Create derives from three queue types, three
        /// queues and three groups.
        /// </summary>
        [Fact]
        public void BalanceData_ConstructsCorrectMaps()
        {
            var cookingPlace1 = Guid.NewGuid();
            var cookingPlace2 = Guid.NewGuid();

            // queueType1 accepts every cooking place; queueType2 and queueType3 each list exactly
            // one place.
            var queueType1 = new Dto.QueueType
            {
                Id = "1", Code = 100, UseAllCookingPlaces = true
            };
            var queueType2 = new Dto.QueueType
            {
                Id = "2", Code = 10, UseAllCookingPlaces = false, CookingPlaces = [cookingPlace1]
            };
            var queueType3 = new Dto.QueueType
            {
                Id = "3", Code = 20, UseAllCookingPlaces = false, CookingPlaces = [cookingPlace2]
            };

            var queue1 = new Dto.Queue
            {
                Id = "q1", Code = 1, TypeId = queueType1.Id, IsActive = true
            };
            var queue2 = new Dto.Queue
            {
                Id = "q2", Code = 2, TypeId = queueType2.Id, IsActive = true
            };
            var queue3 = new Dto.Queue
            {
                Id = "q3", Code = 3, TypeId = queueType3.Id, IsActive = true
            };

            // group1 has null Sources and is expected to be treated as a group without sources.
            var group1 = new Dto.QueueGroup
            {
                Code = 0, Sources = null, Queues = [queue1]
            };

            const string source1 = "src1";
            var group2 = new Dto.QueueGroup
            {
                Code = 1, Sources = [source1], Queues = [queue2]
            };

            const string source2 = "src2";
            // group3 lists the same source in two spellings that differ only in letter case.
            var group3 = new Dto.QueueGroup
            {
                Code = 2, Sources = [source2, source2.ToUpper()], Queues = [queue3]
            };

            var queueTypes = new List<Dto.QueueType>
            {
                queueType1, queueType2, queueType3
            };

            // Arguments are given by position: queues, queue types and terminals.
            var config = PluginConfigurationHelper.Create([group1, group2, group3], queueTypes, null);

            var result = BalanceData.Create(config);

            using (new AssertionScope())
            {
                // Only types with UseAllCookingPlaces true go into this list, so it must hold just
                // "1".
                result.QueueTypesWithAllEnabledCookingPlaces.Should().BeEquivalentTo(
                    [queueType1.Id],
                    $"UseAllCookingPlaces == true только у {queueType1}");
                // This map contains only cooking places listed explicitly in CookingPlaces; a type
                // with UseAllCookingPlaces adds no keys.
                result.QueueTypesByCookingPlaceIdMap.Should().ContainKeys([cookingPlace1, cookingPlace2],
                    $"В данном словаре должны лежить данные места готовки, потому что у типо очередей " +
                    $"{queueType1} и {queueType2} данные места готовки есть в CookingPlaces");
                result.QueueTypesByCookingPlaceIdMap[cookingPlace1].Should().BeEquivalentTo([queueType2.Id],
                    $"{cookingPlace1} есть только в местах готовки типа {queueType2}");
                result.QueueTypesByCookingPlaceIdMap[cookingPlace2].Should().BeEquivalentTo([queueType3.Id],
                    $"{cookingPlace2} есть только в местах готовки типа {queueType3}");

                // One entry per queue type, id to code: "1"→100, "2"→10, "3"→20, three entries in
                // all.
                result.QueueTypeCodeByQueueTypeIdMap.Should().HaveCount(queueTypes.Count)
                    .And.Contain(new KeyValuePair<string, int>(queueType1.Id, queueType1.Code))
                    .And.Contain(new KeyValuePair<string, int>(queueType2.Id, queueType2.Code))
                    .And.Contain(new KeyValuePair<string, int>(queueType3.Id, queueType3.Code),
                        "Определено 3 типа очередей и все они должны быть в словаре");

                // Only group1, whose Sources is null, counts as a group without sources.
                result.EmptySourceGroups.Should().BeEquivalentTo([group1],
                    $"Только у группы {group1} пустой список источников.");

                // Each source maps to the groups that list it.
                result.QueueGroupsBySourceMap.Should()
                    .ContainKey(source1).WhoseValue.Should().ContainSingle().Which.Should().Be(group2,
                        $"Источник {source1} настроен в группе {group2}");
                // Even though group3 lists "src2" twice under different case, the test expects a
                // single group3 entry for the key, not two.
                result.QueueGroupsBySourceMap.Should()
                    .ContainKey(source2).WhoseValue.Should().ContainSingle().Which.Should().Be(group3,
                        $"Источник {source2} настроен в группе {group3}");
                // Looking up the upper-case spelling must find the same single group, which shows
                // that source keys are compared without regard to case.
                result.QueueGroupsBySourceMap.Should()
                    .ContainKey(source2.ToUpper()).WhoseValue.Should().ContainSingle().Which.Should().Be(group3,
                        $"Cловарь регистронезависимый и {source2} должен равнятся {source2.ToUpper()}");

                // Queues are grouped by their TypeId, and each type here has exactly one queue.
                result.QueuesByQueueTypeMap.Should()
                    .ContainKey(queueType1.Id).WhoseValue.Should().ContainSingle().Which.Should().Be(queue1,
                        $"Есть ровно одна очередь для типа {queueType1}");
                result.QueuesByQueueTypeMap.Should()
                    .ContainKey(queueType2.Id).WhoseValue.Should().ContainSingle().Which.Should().Be(queue2,
                        $"Есть ровно одна очередь для типа {queueType2}");
                result.QueuesByQueueTypeMap.Should().ContainKey(queueType3.Id).WhoseValue.Should().ContainSingle()
                    .Which.Should().Be(queue3,
                        $"Есть ровно одна очередь для типа {queueType3}");

                // Reverse lookup from each queue to the group that contains it.
                result.QueueGroupByQueueMap.Should().Contain([new KeyValuePair<Dto.Queue, Dto.QueueGroup>(queue1, group1)])
                    .And.Contain([new KeyValuePair<Dto.Queue, Dto.QueueGroup>(queue2, group2)])
                    .And.Contain(new KeyValuePair<Dto.Queue, Dto.QueueGroup>(queue3, group3),
                        "К каждой группе назначена ровно одна очередь");
            }
        }

        /// <summary>
        /// A snapshot built from BalanceData must expose the same six collections with equal
        /// contents in the same order, since Equal compares element by element and in sequence.
        /// </summary>
        [Fact]
        public void BalanceDataSnapshot_CopiesProperties()
        {
            var config = PluginConfigurationHelper.Create();
            var balanceData = BalanceData.Create(config);

            var snapshot = new BalanceDataSnapshot(balanceData);

            snapshot.QueueTypesWithAllEnabledCookingPlaces.Should()
                .Equal(balanceData.QueueTypesWithAllEnabledCookingPlaces);
            snapshot.QueuesByQueueTypeMap.Should().Equal(balanceData.QueuesByQueueTypeMap);
            snapshot.QueueGroupByQueueMap.Should().Equal(balanceData.QueueGroupByQueueMap);
            snapshot.QueueGroupsBySourceMap.Should().Equal(balanceData.QueueGroupsBySourceMap);
            snapshot.QueueTypeCodeByQueueTypeIdMap.Should().Equal(balanceData.QueueTypeCodeByQueueTypeIdMap);
            snapshot.EmptySourceGroups.Should().Equal(balanceData.EmptySourceGroups);
        }


        /// <summary>
        /// Balance calls made before a ConfigurationChanged event must use the old indexed data,
        /// and calls made after it must use the new data.
        /// </summary>
        [Fact]
        public void Balance_ConfigurationUpdate_BalancesAfterConfigurationUpdateUseNewConfig()
        {
            const string typeIdOld = "OLD";
            var queueTypeOld = new Dto.QueueType { Id = typeIdOld, Code = 1, UseAllCookingPlaces = true };
            var queueOld = new Dto.Queue
            {
                Id = "q-old", Code = 10, TypeId = typeIdOld, IsActive = true, RestrictedProductionPlaces = []
            };

            var config1 = PluginConfigurationHelper.Create(
                queues: new List<Dto.QueueGroup>
                {
                    new()
                    {
                        Code = 1, Sources = [], Queues = new List<Dto.Queue>
                        {
                            queueOld
                        }
                    }
                },
                new List<Dto.QueueType>
                {
                    queueTypeOld
                }
                , useTerminals:null);

            // This setup replaces the one made in the constructor and runs before the subject is
            // built, so the subject starts from config1.
            _configurationManagerMock.Setup(m => m.GetConfiguration()).Returns(config1);

            const string typeIdNew = "NEW";
            var queueTypeNew = new Dto.QueueType { Id = typeIdNew, Code = 2, UseAllCookingPlaces = true };
            var queueNew = new Dto.Queue
            {
                Id = "q-new", Code = 20, TypeId = typeIdNew, IsActive = true, RestrictedProductionPlaces = []
            };

            // config2 shares no type id or queue code with config1, so each snapshot shows clearly
            // which configuration it came from.
            var config2 = PluginConfigurationHelper.Create(
                queues:
                [
                    new Dto.QueueGroup { Code = 2, Sources = [], Queues = [queueNew] }
                ],
                [
                    queueTypeNew
                ]
                , useTerminals:null);

            // This subclass records one BalanceDataSnapshot for each Balance call, in call order.
            var sut = new SnapshotCapturingBalancer(
                _loggerMock.Object,
                _configurationManagerMock.Object,
                _balanceResultRepositoryMock.Object);

            var e = CreateEventContext();
            var bump = CreateBumpContext();
            // The item's cooking place is random, but both configurations use types that accept
            // every cooking place, so the item always matches.
            var order = CreateOrderContext(items: CreateKitchenOrderItem(status: KitchenOrderItemProcessingStatus.NotCooked));

            // Three calls under config1 give snapshots 0, 1 and 2.
            sut.Balance(e, bump, order);
            sut.Balance(e, bump, order);
            sut.Balance(e, bump, order);

            _configurationManagerMock.Raise(
                cfg => cfg.ConfigurationChanged += null,
                _configurationManagerMock.Object,
                new ConfigurationChangedEventArgs(config2));

            // Two calls after the event give snapshots 3 and 4.
            sut.Balance(e, bump, order);
            sut.Balance(e, bump, order);

            // Five Balance calls give five snapshots, one per call.
            sut.CapturedSnapshots.Should().HaveCount(5, "Всего было 5 заказов");

            // Range(0, 3) gives indices 0, 1 and 2: the calls made before the change, which must
            // list the old type "OLD".
            foreach (int i in Enumerable.Range(0, 3))
            {
                sut.CapturedSnapshots[i].QueueTypesWithAllEnabledCookingPlaces
                    .Should().Contain(typeIdOld);
            }

            // Range(3, 2) gives indices 3 and 4: the calls made after the change, which must list
            // "NEW".
            foreach (int i in Enumerable.Range(3, 2))
            {
                sut.CapturedSnapshots[i].QueueTypesWithAllEnabledCookingPlaces
                    .Should().Contain(typeIdNew);
            }
        }

        /// <summary>
        /// Returns a separate mock that is not the shared field mock, so events raised on
        /// _configurationManagerMock never reach a subject built from it.
        /// </summary>
        private static Mock<IConfigurationManager> SetupPluginConfigurationMock(PluginConfiguration pluginConfiguration)
        {
            var manager = new Mock<IConfigurationManager>();
            manager.Setup(m => m.GetConfiguration()).Returns(pluginConfiguration);
            return manager;
        }

        /// <summary>
        /// Builds a TestableBalancer over the given configuration mock and creates a fresh logger
        /// or repository mock for any argument left null.
        /// </summary>
        private static TestableBalancer CreateSut(
            Mock<IConfigurationManager> configuration,
            Mock<IBalanceResultRepository>? balanceResultRepositoryMock = null,
            Mock<IPluginLogger>? loggerMock = null)
        {
            loggerMock ??= new Mock<IPluginLogger>();
            balanceResultRepositoryMock ??= new Mock<IBalanceResultRepository>();

            var sut = new TestableBalancer(
                loggerMock.Object,
                configuration.Object,
                balanceResultRepositoryMock.Object);

            return sut;
        }

        /// <summary>
        /// Same defaults as CreateSut, but returns the subclass that records the preliminary item
        /// info produced during Balance.
        /// </summary>
        private static CaptureKitchenItemsBalancer CreateCaptureSut(
            Mock<IConfigurationManager> configuration,
            Mock<IBalanceResultRepository>? balanceResultRepositoryMock = null,
            Mock<IPluginLogger>? loggerMock = null)
        {
            loggerMock ??= new Mock<IPluginLogger>();
            balanceResultRepositoryMock ??= new Mock<IBalanceResultRepository>();

            var sut = new CaptureKitchenItemsBalancer(
                loggerMock.Object,
                configuration.Object,
                balanceResultRepositoryMock.Object);

            return sut;
        }

        /// <summary>
        /// Builds an order with fresh ids, a random number, status New, state Queued and processing
        /// status Waiting. A null source becomes an empty string, and the params items become the
        /// order's kitchen items.
        /// </summary>
        private static OrderContext CreateOrderContext(
            string? source = null,
            params Dto.KitchenOrderItem[] items)
        {
            return new OrderContext(
                Guid.NewGuid(), Guid.NewGuid(),
                TestHelper.Fixture.Create<int>(), OrderStatus.New, KitchenOrderState.Queued,
                source ?? string.Empty, false, false, [],
                null, KitchenOrderProcessingStatus.Waiting, items, []
            );
        }

        /// <summary>
        /// Event context with a fresh id, a mocked kitchen order and null for its last argument.
        /// </summary>
        private static EventContext CreateEventContext()
        {
            return new EventContext(Guid.NewGuid(), new KitchenOrderMock(), null);
        }

        /// <summary>
        /// Bump context built entirely from AutoFixture values; none of the tests here assert on
        /// it.
        /// </summary>
        private Models.Context.BumpContext CreateBumpContext()
        {
            return new Models.Context.BumpContext(
                TestHelper.Fixture.Create<Guid>(), TestHelper.Fixture.Create<bool>(),
                TestHelper.Fixture.Create<string>());
        }

        /// <summary>
        /// Any argument left null gets a random value. A random status can be a finished one and
        /// change the balancing path, so balancing tests pass NotCooked explicitly.
        /// </summary>
        private static Dto.KitchenOrderItem CreateKitchenOrderItem(
            KitchenOrderItemProcessingStatus? status = null, Guid? cookingPlace = null)
        {
            return new Dto.KitchenOrderItem(
                TestHelper.Fixture.Create<Guid>(), TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<string>(), TestHelper.Fixture.Create<Guid>(),
                status ?? TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus>(),
                cookingPlace ?? TestHelper.Fixture.Create<Guid>(), TestHelper.Fixture.Create<decimal>(),
                TestHelper.Fixture.Create<bool>(),
                TestHelper.Fixture.Create<bool>(), TestHelper.Fixture.Create<bool>(),
                TestHelper.Fixture.Create<bool>());
        }
    }
}
