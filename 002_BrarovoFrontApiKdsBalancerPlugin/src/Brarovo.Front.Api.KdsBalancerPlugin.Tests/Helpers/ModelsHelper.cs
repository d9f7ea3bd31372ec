/*
 * Builds test instances of queue, order, kitchen-order, restaurant-section, table and
 * terminal-config models. Identifiers and names come from the shared AutoFixture instance in
 * TestHelper, so every call returns fresh values. Plain DTOs are set through object initializers
 * and orders go through OrderBuilder. Interface-typed members such as terminal groups and tables
 * are Moq mocks, with only the properties the tests read set up. The factories nest:
 * CreateRestaurantSection calls CreateTerminalGroup, which calls CreateTable, which builds its own
 * section and group mocks. The three terminal factories give a minimal terminal, one with fixed
 * flags and mostly null filters, and a fully random one.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using AutoFixture;

    using Moq;

    using Brarovo.Front.Api.Data.Common;
    using Brarovo.Front.Api.Data.Orders;
    using Brarovo.Front.Api.Data.Organization;
    using Brarovo.Front.Api.Data.Organization.Production;
    using Brarovo.Front.Api.Data.Organization.Sections;
    using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
    using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
    using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Builders;
    using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;

    using Terminal = Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config.Terminal;

    internal static class ModelsHelper
    {
        public static Queue CreateQueue()
        {
            // The queue starts active with an empty, non-null list of restricted production
            // places, so a test can add restrictions directly.
            return new Queue
            {
                Id = TestHelper.Fixture.Create<string>(),
                Name = TestHelper.Fixture.Create<string>(),
                Code = TestHelper.Fixture.Create<Int32>(),
                TypeId = TestHelper.Fixture.Create<string>(),
                IsActive = true,
                RestrictedProductionPlaces = new List<Guid>()
            };
        }

        public static QueueGroup CreateQueueGroup()
        {
            // Sources and Queues are empty but non-null, so tests can Add to them without first
            // creating the lists.
            return new QueueGroup
            {
                Id = TestHelper.Fixture.Create<string>(),
                Name = TestHelper.Fixture.Create<string>(),
                Code = TestHelper.Fixture.Create<Int32>(),
                Sources = new List<string>(),
                Queues = new List<Queue>()
            };
        }

        public static QueueType CreateQueueType()
        {
            // UseAllCookingPlaces is false and CookingPlaces is empty, so a queue type from here
            // lists no cooking places until a test fills them.
            return new QueueType
            {
                Id = TestHelper.Fixture.Create<string>(),
                Name = TestHelper.Fixture.Create<string>(),
                Code = TestHelper.Fixture.Create<Int32>(),
                UseAllCookingPlaces = false,
                CookingPlaces = new List<Guid>()
            };
        }

        /// <summary>
        /// With the defaults this gives a New, unpaid order; the status is passed through to the
        /// builder unchanged.
        /// </summary>
        public static IOrder CreateOrder(OrderStatus status = OrderStatus.New, bool isPaid = false)
        {
            var orderTypeId = TestHelper.Fixture.Create<Guid>();
            var paymentTypeId = TestHelper.Fixture.Create<Guid>();

            // Every order gets one NotPaid payment of 1 against a sum of 2, with fresh random
            // order-type and payment-type ids.
            var orderBuilder = new OrderBuilder()
                .WithStatus(status)
                .WithOrderTypeId(orderTypeId)
                .WithPayment(paymentTypeId, PaymentStatus.NotPaid, 1M)
                .WithSum(2);
            // Only when isPaid is true is a processed payment of 1 added alongside the NotPaid
            // one.
            if (isPaid)
            {
                orderBuilder.WithProcessedPayment(1);
            }

            var order = orderBuilder.Build();
            return order;
        }

        public static RestaurantSectionMock CreateRestaurantSection()
        {
            // The section's TerminalsGroup comes from CreateTerminalGroup, so its default table is
            // itself a mock with a section of its own one level down.
            return new RestaurantSectionMock
            {
                Id = TestHelper.Fixture.Create<Guid>(),
                TerminalsGroup = CreateTerminalGroup(),
                Name = TestHelper.Fixture.Create<string>()
            };
        }

        public static ITerminalsGroup CreateTerminalGroup()
        {
            // Only DefaultTable is set up; any other member of this group mock returns Moq's
            // default value.
            var terminalGroupMock = new Mock<ITerminalsGroup>();
            terminalGroupMock.Setup(g => g.DefaultTable).Returns(CreateTable());
            return terminalGroupMock.Object;
        }

        public static ITable CreateTable()
        {
            // This inner table only gets an Id; it becomes the default table of the nested
            // terminals group.
            var tableMock = new Mock<ITable>();
            tableMock.Setup(t => t.Id).Returns(TestHelper.Fixture.Create<Guid>());

            var terminalGroupMock = new Mock<ITerminalsGroup>();
            terminalGroupMock.Setup(g => g.DefaultTable).Returns(tableMock.Object);

            // The returned table's RestaurantSection has a group whose default table is the inner
            // mock, not this one. The two Ids therefore differ, and the chain ends after one hop
            // because the inner table has no section set up.
            var tableWithRestaurantSectionMock = new Mock<ITable>();
            tableWithRestaurantSectionMock.Setup(t => t.Id).Returns(TestHelper.Fixture.Create<Guid>());
            tableWithRestaurantSectionMock.Setup(t => t.RestaurantSection).Returns(new RestaurantSectionMock
            {
                Id = TestHelper.Fixture.Create<Guid>(),
                TerminalsGroup = terminalGroupMock.Object,
                Name = TestHelper.Fixture.Create<string>()
            });
            return tableWithRestaurantSectionMock.Object;
        }

        public static KitchenOrderCookingItemMock CreateKitchenOrderItem()
        {
            // Starts with Deleted false; a test sets it to true to cover deleted items.
            return new KitchenOrderCookingItemMock
            {
                Id = TestHelper.Fixture.Create<Guid>(),
                Deleted = false
            };
        }

        public static KitchenOrderMock CreateKitchenOrder()
        {
            // BaseOrderId is a fresh Guid, so this kitchen order matches no IOrder created
            // elsewhere; the overload below links it to a given order.
            return new KitchenOrderMock
            {
                Id = TestHelper.Fixture.Create<Guid>(),
                BaseOrderId = TestHelper.Fixture.Create<Guid>()
            };
        }

        public static KitchenOrderMock CreateKitchenOrder(IOrder baseOrder)
        {
            // Links to baseOrder through its Id; a null baseOrder throws NullReferenceException
            // here.
            return new KitchenOrderMock
            {
                Id = TestHelper.Fixture.Create<Guid>(),
                BaseOrderId = baseOrder.Id
            };
        }

        public static Terminal CreateEmptyTerminal()
        {
            // Only the identity fields and IsActive are set; every other property keeps whatever
            // value the Terminal type gives it.
            return new Terminal
            {
                Id = TestHelper.Fixture.Create<string>(),
                Code = TestHelper.Fixture.Create<string>(),
                Name = TestHelper.Fixture.Create<string>(),
                IsActive = true,
            };
        }

        public static Terminal CreateTerminalWithNoRestrictions()
        {
            // Fixed values: every Show flag, BumpAllMultiOrders and BumpUnpaidOrders are true and
            // ChangeQueueStatus is false. DisplayOrdersByPayment and PrintedDeleteItems are empty,
            // while OrderIds, PrintedKitchenOrders, PrintingSection and all OrdersPredicate lists
            // are null.
            return new Terminal
            {
                Id = TestHelper.Fixture.Create<string>(),
                Code = TestHelper.Fixture.Create<string>(),
                Name = TestHelper.Fixture.Create<string>(),
                IsActive = true,
                DisplayOrdersByPayment = new List<PaymentSettings>(),
                PrintedDeleteItems = new List<Guid>(),
                ShowTagForDishesInTheCombo = true,
                AdjacentItemsPredicates = new List<AdjacentItemsPredicate>
                {
                    new AdjacentItemsPredicate
                    {
                        // The adjacent-item predicate names a target status but leaves preparation
                        // status and production place null.
                        BumpToStatusCode = TestHelper.Fixture.Create<string>(),
                        PreparationStatusCode = null,
                        ProductionPlaceCode = null,
                    }
                },

                BackupTerminalCodes = TestHelper.Fixture.CreateMany<string>(2).ToList(),
                BumpAllMultiOrders = true,
                BumpUnpaidOrders = true,
                ChangeQueueStatus = false,
                MainItemsPredicates = new List<MainItemsPredicate>
                {
                    new MainItemsPredicate
                    {
                        // Unlike the adjacent predicate, the main predicate does get a production
                        // place, as a Guid.
                        BumpToStatusCode = TestHelper.Fixture.Create<string>(),
                        PreparationStatusCode = null,
                        ProductionPlaceCode = TestHelper.Fixture.Create<Guid>()
                    }
                },
                OrderIds = null,
                OrderSourceToShow = TestHelper.Fixture.CreateMany<string>(2).ToList(),
                OrdersPredicate = new OrdersPredicate
                {
                    BumpToStatusCode = TestHelper.Fixture.Create<string>(),
                    ShowOrderTypes = null,
                    ShowQueueCodes = null,
                    ShowSourceCodes = null,
                    ShowStatuses = null
                },
                PrintedKitchenOrders = null,
                PrintingSection = null,
                PrintingStatus = TestHelper.Fixture.Create<Models.Enums.PrintingStatus>(),
                ShowCancelledOrders = true,
                ShowEmptyOrders = true,
                ShowNonRevenuePayments = true,
                ShowOrderItemPackingType = true,
                ShowOrderSection = true,
                ShowOrderSource = true,
                ShowOrderType = true,
                ShowQueueCode = true,
                TerminalMode = TestHelper.Fixture.Create<string>(),
                ViewMode = TestHelper.Fixture.Create<string>(),
            };
        }

        public static Terminal CreateRandomFilledTerminal()
        {
            // Every property gets a fixture value and every collection gets two entries. Bools and
            // the PrintingStatus enum come from the shared fixture, so which values appear depends
            // on earlier draws in the run. PrintedKitchenOrders is built from two pairs keyed by
            // fresh Guids, so ToDictionary meets no duplicate key.
            return new Terminal
            {
                Id = TestHelper.Fixture.Create<string>(),
                Code = TestHelper.Fixture.Create<string>(),
                Name = TestHelper.Fixture.Create<string>(),
                IsActive = true,
                DisplayOrdersByPayment = new List<PaymentSettings>
                {
                    new PaymentSettings
                    {
                        // The single payment setting pairs a random payment type id with a random
                        // view mode.
                        PaymentTypeId = TestHelper.Fixture.Create<Guid>(),
                        ViewMode = TestHelper.Fixture.Create<string>()
                    }
                },
                PrintedDeleteItems = TestHelper.Fixture.CreateMany<Guid>(2).ToList(),
                ShowTagForDishesInTheCombo = TestHelper.Fixture.Create<bool>(),
                AdjacentItemsPredicates = new List<AdjacentItemsPredicate>
                {
                    new AdjacentItemsPredicate
                    {
                        // Here ProductionPlaceCode is filled with a string, whereas
                        // MainItemsPredicate below takes a Guid.
                        BumpToStatusCode = TestHelper.Fixture.Create<string>(),
                        PreparationStatusCode = TestHelper.Fixture.Create<string>(),
                        ProductionPlaceCode = TestHelper.Fixture.Create<string>()
                    }
                },
                BackupTerminalCodes = TestHelper.Fixture.CreateMany<string>(2).ToList(),
                BumpAllMultiOrders = TestHelper.Fixture.Create<bool>(),
                BumpUnpaidOrders = TestHelper.Fixture.Create<bool>(),
                ChangeQueueStatus = TestHelper.Fixture.Create<bool>(),
                MainItemsPredicates = new List<MainItemsPredicate>
                {
                    new MainItemsPredicate
                    {
                        // All three predicate fields are filled, with ProductionPlaceCode as a
                        // Guid.
                        BumpToStatusCode = TestHelper.Fixture.Create<string>(),
                        PreparationStatusCode = TestHelper.Fixture.Create<string>(),
                        ProductionPlaceCode = TestHelper.Fixture.Create<Guid>()
                    }
                },
                OrderIds = TestHelper.Fixture.CreateMany<Guid>(2).ToList(),
                OrderSourceToShow = TestHelper.Fixture.CreateMany<string>(2).ToList(),
                OrdersPredicate = new OrdersPredicate
                {
                    BumpToStatusCode = TestHelper.Fixture.Create<string>(),
                    ShowOrderTypes = TestHelper.Fixture.CreateMany<Guid>(2).ToList(),
                    ShowQueueCodes = TestHelper.Fixture.CreateMany<Int32>(2).ToList(),
                    ShowSourceCodes = TestHelper.Fixture.CreateMany<string>(2).ToList(),
                    ShowStatuses = TestHelper.Fixture.CreateMany<string>(2).ToList()
                },
                PrintedKitchenOrders = TestHelper.Fixture
                    .CreateMany<KeyValuePair<Guid, string>>(2)
                    .ToDictionary(
                        p => p.Key,
                        p => p.Value),
                PrintingSection = TestHelper.Fixture.Create<Guid?>(),
                PrintingStatus = TestHelper.Fixture.Create<Models.Enums.PrintingStatus>(),
                ShowCancelledOrders = TestHelper.Fixture.Create<bool>(),
                ShowEmptyOrders = TestHelper.Fixture.Create<bool>(),
                ShowNonRevenuePayments = TestHelper.Fixture.Create<bool>(),
                ShowOrderItemPackingType = TestHelper.Fixture.Create<bool>(),
                ShowOrderSection = TestHelper.Fixture.Create<bool>(),
                ShowOrderSource = TestHelper.Fixture.Create<bool>(),
                ShowOrderType = TestHelper.Fixture.Create<bool>(),
                ShowQueueCode = TestHelper.Fixture.Create<bool>(),
                TerminalMode = TestHelper.Fixture.Create<string>(),
                ViewMode = TestHelper.Fixture.Create<string>(),
            };
        }
    }
}
