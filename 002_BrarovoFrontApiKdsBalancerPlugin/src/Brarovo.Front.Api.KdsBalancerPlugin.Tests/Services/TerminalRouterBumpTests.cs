/*
 * Checks that TerminalRouter, after routing an order once, handles a bump request for that order
 * without reading routing from the repository. The test builds a configuration with one terminal
 * whose order predicate matches the order's type, queue, source and status. It then routes the
 * order and sends a bump to that terminal, and finally verifies that GetWithItemsRouting was never
 * called. The private helpers build the mocks, contexts and fixtures. SetupTerminalRouter must run
 * after the configuration is complete, because the configuration mock hands back that same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoFixture;
using FluentAssertions;
using Moq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.View;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;
using Xunit;
using TimeProvider = System.TimeProvider;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

public sealed partial class TerminalRouterBumpTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so the constructor gives every test fresh
    /// mocks and call counts from one test never reach a Verify in another.
    /// </summary>
    private readonly Mock<IPluginLogger> _logMock;
    private readonly Mock<IRoutingRepository> _routingRepositoryMock;
    private readonly Mock<IPluginContextService> _pluginContextServiceMock;
    private readonly Mock<IConfigurationManager> _configurationManagerMock;

    public TerminalRouterBumpTests()
    {
        _logMock = new Mock<IPluginLogger>();
        _routingRepositoryMock = new Mock<IRoutingRepository>();
        _pluginContextServiceMock = new Mock<IPluginContextService>();
        _configurationManagerMock = new Mock<IConfigurationManager>();
    }

    /// <summary>
    /// Only the repository call count is asserted; the context returned by the bump is taken but
    /// not checked.
    /// </summary>
    [Fact]
    public void ProcessBumpRequest_OrderHasCachedRouting_DoNotRequestDataFromDatabase()
    {
        //arrange
        var queueCode = 4;
        // The order's status is also put into ShowStatuses through KitchenStatusHelper, so the
        // status filter sees the same name the router derives from the order.
        var orderStatus = KitchenOrderState.Queued;
        var source = TestHelper.Fixture.Create<string>();
        var orderType = TestHelper.Fixture.Create<Guid>();
            
        var config = PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());
        var terminalConfig = ModelsHelper.CreateEmptyTerminal();
        terminalConfig.OrdersPredicate = CreateOrderPredicate();
        // Each Show list holds only the order's own value (type, queue code 4, source, status), so
        // every filter on this terminal accepts the order.
        terminalConfig.OrdersPredicate.ShowOrderTypes = new List<Guid> { orderType };
        terminalConfig.OrdersPredicate.ShowQueueCodes = new List<int> { queueCode };
        terminalConfig.OrdersPredicate.ShowSourceCodes = new List<string> { source };
        terminalConfig.OrdersPredicate.ShowStatuses = new List<string>{ KitchenStatusHelper.GetOrderStatusName(orderStatus) };
        // No main item predicates are configured, and ShowEmptyOrders is set to true for this
        // terminal.
        terminalConfig.MainItemsPredicates = new List<MainItemsPredicate>();
        terminalConfig.ShowEmptyOrders = true;

        config.Terminals.Add(terminalConfig);

        // This gives two queues with codes 2 and 4; only code 4 is listed in the terminal's
        // ShowQueueCodes.
        var queueContext = CreateQueueContext(2, queueCode);

        // The status, source and order type passed here are the same values placed in the terminal
        // predicate above.
        var orderContext = new OrderContext(
            TestHelper.Fixture.Create<Guid>(), 
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<int>(), 
            default, 
            orderStatus,
            source, 
            true, 
            false,
            Array.Empty<Guid>(), 
            orderType, 
            default,
            new[] { CreateDefaulOrderItem() }, 
            null);

        var eventContext = CreateEventContext();

        SetupRoutingRepository();
        var terminalRouter = SetupTerminalRouter(config);
        // Route runs before ProcessBumpRequest on the same router instance, so the bump follows
        // routing that this instance has already produced.
        terminalRouter.Route(eventContext, null, orderContext, queueContext);

        // The bump names the configured terminal's code; without it CreateBumpContext would use a
        // random code that matches no terminal.
        var bumpContext = CreateBumpContext(terminalCode: terminalConfig.Code);

        //act
        var context = terminalRouter.ProcessBumpRequest(eventContext, bumpContext).Item2;

        //verify
        _routingRepositoryMock.Verify(r => r.GetWithItemsRouting(It.IsAny<Guid>()), Times.Never);
    }

    /// <summary>
    /// A null argument falls back to an empty configuration. Call this only once the configuration
    /// is final, since GetConfiguration returns this same reference and later edits are visible to
    /// the router.
    /// </summary>
    private TerminalRouter SetupTerminalRouter(PluginConfiguration config = null)
    {
        config ??= PluginConfigurationHelper.Create(PluginConfigurationHelper.CreateEmptyConfigurationData());
        _configurationManagerMock.Setup(m => m.GetConfiguration()).Returns(config);
 
        return new TerminalRouter(
            _logMock.Object, 
            _routingRepositoryMock.Object,
            _pluginContextServiceMock.Object,
            TimeProvider.System,
            _configurationManagerMock.Object);
    }

    /// <summary>
    /// needToClear defaults to false. The first argument is always a fresh random Guid.
    /// </summary>
    private static BumpContext CreateBumpContext(bool needToClear = false, string terminalCode = null)
    {
        return new BumpContext(
            TestHelper.Fixture.Create<Guid>(),
            needToClear, 
            terminalCode ?? TestHelper.Fixture.Create<string>());
    }

    /// <summary>
    /// The kitchen order gets three product items. The third is marked Deleted, so the order holds
    /// both active and deleted items.
    /// </summary>
    private static EventContext CreateEventContext()
    {
        var order = ModelsHelper.CreateKitchenOrder();
            
        var product = CreateProduct();
        var item = new KitchenOrderProductItemMock
        {
            Id = Guid.NewGuid(),
            Deleted = false,
            Product = product
        };
        order.AddItem(item);
            
        var product2 = CreateProduct();
        var item2 = new KitchenOrderProductItemMock()
        {
            Id = Guid.NewGuid(),
            Deleted = false,
            Product = product2
        };
        order.AddItem(item2);
            
        var product3 = CreateProduct();
        var item3 = new KitchenOrderProductItemMock()
        {
            Id = Guid.NewGuid(),
            Deleted = true,
            Product = product3
        };
        order.AddItem(item3);
            
        var eventContext = new EventContext(
            TestHelper.Fixture.Create<Guid>(),
            order,
            null);
        return eventContext;
    }

    /// <summary>
    /// Only Id, Name and Number are set up with random values; any other member returns Moq's
    /// default for its type.
    /// </summary>
    private static IProduct CreateProduct()
    {
        var product = new Mock<IProduct>();
        product.Setup(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());
        product.Setup(p => p.Name).Returns(TestHelper.Fixture.Create<string>());
        product.Setup(p => p.Number).Returns(TestHelper.Fixture.Create<string>());
        return product.Object;
    }

    /// <summary>
    /// Builds a single order routing for the given terminal code, or for a random one. It adds one
    /// item routing per item in the event's order, deleted items included, each with a random
    /// processing status.
    /// </summary>
    private static OrderTerminalRouting[] CreateOrderRouting(EventContext eventContext, string terminalCode = null)
    {
        var orderRouting = OrderTerminalRouting.Create(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<Guid>(),
            terminalCode ?? TestHelper.Fixture.Create<string>(),
            TestHelper.Fixture.Create<KitchenOrderState>(),
            TestHelper.Fixture.Create<string>());

        foreach (var item in eventContext.KitchenOrder.Items)
        {
            orderRouting.AddItemRouting(OrderItemRouting.Create(
                item.Id, orderRouting.Id,
                TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus>()));
        }

        return new[] { orderRouting };
    }

    /// <summary>
    /// All Show lists start empty for the caller to fill in. The bump target status code is fixed
    /// to "READY_FOR_COOKING".
    /// </summary>
    private static OrdersPredicate CreateOrderPredicate()
    {
        return new OrdersPredicate
        {
            ShowOrderTypes = new List<Guid>(),
            ShowQueueCodes = new List<int>(),
            ShowSourceCodes = new List<string>(),
            ShowStatuses = new List<string>(),
            BumpToStatusCode = "READY_FOR_COOKING"
        };
    }
    
    /// <summary>
    /// The queue type name, type code and group code are generated once, so every queue shares
    /// them. Each queue is active, has no restricted production places, and gets a random Id, Name
    /// and TypeId. For example, (2, 4) yields two entries with codes 2 and 4.
    /// </summary>
    private static QueueContext CreateQueueContext(params int[] queueCodes)
    {
        var queueType = TestHelper.Fixture.Create<string>();
        var queueTypeCode = TestHelper.Fixture.Create<int>();
        var queueGroupCode = TestHelper.Fixture.Create<int>();

        var queuesData = queueCodes.Select(qCode => new QueueByQueueType(
            queueType,
            new QueueData(
                new Queue
                {
                    Code = qCode,
                    Id = TestHelper.Fixture.Create<string>(),
                    IsActive = true,
                    Name = TestHelper.Fixture.Create<string>(),
                    RestrictedProductionPlaces = new List<Guid>(),
                    TypeId = TestHelper.Fixture.Create<string>()
                },
                queueGroupCode),
            queueTypeCode))
            .ToArray();

        var queueContext = new QueueContext(queuesData);
        return queueContext;
    }
    
    /// <summary>
    /// The item is created in the Cooking status with a quantity of one and all four trailing flags
    /// set to false; the other values are random.
    /// </summary>
    private static KitchenOrderItem CreateDefaulOrderItem()
    {
        return new KitchenOrderItem(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<Guid?>(),
            TestHelper.Fixture.Create<string>(),
            TestHelper.Fixture.Create<Guid>(),
            KitchenOrderItemProcessingStatus.Cooking,
            TestHelper.Fixture.Create<Guid>(),
            decimal.One,
            false, false, false, false);
    }
}
