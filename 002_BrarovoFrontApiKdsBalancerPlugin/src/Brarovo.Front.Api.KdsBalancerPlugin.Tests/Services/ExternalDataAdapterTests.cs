/*
 * Sets up an ExternalDataAdapter over mocked logger and external data manager dependencies,
 * together with static factories that build its inputs and outputs: kitchen order data, order,
 * event, bump, queue and terminal routing contexts. Most fields come from the shared AutoFixture
 * instance in TestHelper, so values are random on every call. A few fields are pinned to fixed
 * values: statuses, flags and item ids. Order and routing factories take an optional id array, so
 * a test can pass the same ids to both and get order items and routing entries that refer to the
 * same items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoFixture;
using FluentAssertions;
using Moq;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Adapter;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services
{
    public sealed class ExternalDataAdapterTests
    {
        /// <summary>
        /// Logger mock handed to the adapter, so tests can inspect or verify the calls made on it.
        /// </summary>
        private readonly Mock<IPluginLogger> _loggerMock;
        /// <summary>
        /// Mock of the manager the adapter is built on; tests set it up to control what the adapter
        /// receives from it.
        /// </summary>
        private readonly Mock<IExternalDataManager> _externalDataManagerMock;
        private readonly ExternalDataAdapter _sut;

        /// <summary>
        /// Each instance builds fresh mocks and a new adapter, so setups and recorded calls are not
        /// shared between test instances.
        /// </summary>
        public ExternalDataAdapterTests()
        {
            _loggerMock = new Mock<IPluginLogger>();
            _externalDataManagerMock = new Mock<IExternalDataManager>();
            _sut = new ExternalDataAdapter(_loggerMock.Object, _externalDataManagerMock.Object);
        }

        /// <summary>
        /// Builds two queues and sets Queue to the first of them, so the single Queue is always an
        /// element of Queues. Clear is pinned to false, and DeletedItems has exactly two entries.
        /// Actions and Items use AutoFixture's default count, and every other field is random.
        /// </summary>
        private static KitchenOrderData CreateKitchenOrderData()
        {
            List<KitchenOrderQueueData> queues = new(2)
            {
                new KitchenOrderQueueData
                {
                    GroupCode = TestHelper.Fixture.Create<int>(),
                    QueueCode = TestHelper.Fixture.Create<int>(),
                    QueueTypeCode = TestHelper.Fixture.Create<int>()
                },
                new KitchenOrderQueueData
                {
                    GroupCode = TestHelper.Fixture.Create<int>(),
                    QueueCode = TestHelper.Fixture.Create<int>(),
                    QueueTypeCode = TestHelper.Fixture.Create<int>()
                }
            };

            KitchenOrderData kitchenOrderData = new KitchenOrderData
            {
                Deleted = TestHelper.Fixture.Create<bool>(),
                Clear = false,
                State = TestHelper.Fixture.Create<KitchenOrderState>(),
                Paid = TestHelper.Fixture.Create<bool>(),
                OrderState = TestHelper.Fixture.Create<OrderStatus>(),
                Actions = TestHelper.Fixture.CreateMany<KVSAction>().ToList(),
                Items = TestHelper.Fixture.CreateMany<KitchenOrderItemData>().ToList(),
                DeletedItems = TestHelper.Fixture.CreateMany<DeletedItemState>(2).ToList(),
                Queue = queues.First(),
                Queues = queues
            };
            return kitchenOrderData;
        }

        /// <summary>
        /// When itemsIds is null or has fewer than two entries, two fresh Guids replace it. Only
        /// the first two ids are used; passing [a] therefore discards a, and passing [a, b, c]
        /// ignores c. Status is fixed to New, Queued and Idle, skipCar is false and the Guid array
        /// is empty. Two saved deleted items with random ids and statuses are attached.
        /// </summary>
        private static OrderContext CreateOrderContext(Guid[] itemsIds = null)
        {
            if (itemsIds == null || itemsIds.Length < 2)
            {
                itemsIds = [TestHelper.Fixture.Create<Guid>(), TestHelper.Fixture.Create<Guid>()];
            }

            return new OrderContext(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                OrderStatus.New,
                KitchenOrderState.Queued,
                TestHelper.Fixture.Create<string>(),
                true,
                skipCar: false,
                Array.Empty<Guid>(),
                TestHelper.Fixture.Create<Guid>(),
                KitchenOrderProcessingStatus.Idle,
                [
                    CreateDefaulOrderItem(itemsIds[0]),
                    CreateDefaulOrderItem(itemsIds[1])
                ],
                savedDeletedItems: new List<DeletedKitchenItem>(2)
                {
                    new DeletedKitchenItem(TestHelper.Fixture.Create<Guid>(), TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus>()),
                    new DeletedKitchenItem(TestHelper.Fixture.Create<Guid>(), TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus>())
                });
        }

        /// <summary>
        /// Item with the caller's id, processing status Idle, decimal.One as its value and all four
        /// trailing flags false. The remaining ids and the string are random.
        /// </summary>
        private static KitchenOrderItem CreateDefaulOrderItem(Guid itemId)
        {
            return new KitchenOrderItem(
                itemId,
                TestHelper.Fixture.Create<Guid?>(),
                TestHelper.Fixture.Create<string>(),
                TestHelper.Fixture.Create<Guid>(),
                KitchenOrderItemProcessingStatus.Idle,
                TestHelper.Fixture.Create<Guid>(),
                decimal.One,
                false,
                false,
                false,
                false);
        }

        /// <summary>
        /// Event context for a random id and a kitchen order from ModelsHelper, with null passed as
        /// the third argument.
        /// </summary>
        private static EventContext CreateEventContext()
        {
            return new EventContext(
                TestHelper.Fixture.Create<Guid>(),
                ModelsHelper.CreateKitchenOrder(),
                null);
        }

        /// <summary>
        /// Bump context with a random id and string and the boolean argument fixed to false.
        /// </summary>
        private static BumpContext CreateBumpContext()
        {
            return new BumpContext(
                TestHelper.Fixture.Create<Guid>(),
                false,
                TestHelper.Fixture.Create<string>());
        }

        /// <summary>
        /// Queue context with two entries, each built from a random string, a random Queue with a
        /// random int, and another random int.
        /// </summary>
        private static QueueContext CreateQueueContext()
        {
            return new QueueContext(new List<QueueByQueueType>(2)
            {
                new QueueByQueueType(
                    TestHelper.Fixture.Create<string>(),
                    new QueueData(
                        TestHelper.Fixture.Create<Queue>(),
                        TestHelper.Fixture.Create<int>()),
                    TestHelper.Fixture.Create<int>()),
                new QueueByQueueType(
                    TestHelper.Fixture.Create<string>(),
                    new QueueData(
                        TestHelper.Fixture.Create<Queue>(),
                        TestHelper.Fixture.Create<int>()),
                    TestHelper.Fixture.Create<int>())
            });
        }

        /// <summary>
        /// Routing context with no terminals, for cases where no routing info exists.
        /// </summary>
        private static TerminalRoutingContext CreateEmptyRoutingContext()
        {
            return new TerminalRoutingContext(Array.Empty<TerminalRoutingInfo>());
        }

        /// <summary>
        /// Uses the same id rule as CreateOrderContext. Passing one array to both factories gives
        /// terminals whose item ids equal the order's item ids.
        /// </summary>
        private static TerminalRoutingContext CreateRoutingContext(Guid[] itemsIds = null)
        {
            if (itemsIds == null || itemsIds.Length < 2)
            {
                itemsIds = [TestHelper.Fixture.Create<Guid>(), TestHelper.Fixture.Create<Guid>()];
            }

            // Two terminals, each routing exactly one item: the first takes itemsIds[0] and the
            // second itemsIds[1]. Both are built with false as the last argument.
            return new TerminalRoutingContext(new List<TerminalRoutingInfo>()
            {
                new TerminalRoutingInfo(
                    TestHelper.Fixture.Create<string>(),
                    TestHelper.Fixture.Create<KitchenOrderState?>(),
                    TestHelper.Fixture.Create<string>(),
                    new List<OrderItemRoutingInfo>()
                    {
                        new OrderItemRoutingInfo(itemsIds[0], TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus?>())
                    },
                    false),
                new TerminalRoutingInfo(
                    TestHelper.Fixture.Create<string>(),
                    TestHelper.Fixture.Create<KitchenOrderState?>(),
                    TestHelper.Fixture.Create<string>(),
                    new List<OrderItemRoutingInfo>()
                    {
                        new OrderItemRoutingInfo(itemsIds[1], TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus?>())
                    },
                    false),
            });
        }
    }
}
