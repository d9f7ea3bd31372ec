/*
 * Sets up OrderEventManager for testing, wiring it to mocked logging, a mocked plugin context
 * service and a mocked queue of event and bump context pairs.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

using System;
using FluentAssertions;
using KdsBalancerPlugin.Models.Context;
using KdsBalancerPlugin.Models.Dto;
using KdsBalancerPlugin.Models.Entities;
using KdsBalancerPlugin.Models.Enums;
using KdsBalancerPlugin.Services;
using KdsBalancerPlugin.Services.Contracts;
using Data.Kitchen;
using Data.Orders;
using Moq;
using Xunit;

public sealed class OrderEventManagerTests
{
    private readonly Mock<IPluginLogger> _loggerMock;
    private readonly Mock<IPluginContextService> _pluginContextServiceMock;
    /// <summary>
    /// The queued item is the same event and bump context pair that ExtractOrderData takes as its
    /// two arguments.
    /// </summary>
    private readonly Mock<IEventQueueManager<(EventContext, BumpContext)>> _eventQueueManagerMock;
    private readonly OrderEventManager _sut;

    public OrderEventManagerTests()
    {
        _loggerMock = new Mock<IPluginLogger>();
        _pluginContextServiceMock = new Mock<IPluginContextService>();
        _eventQueueManagerMock = new Mock<IEventQueueManager<(EventContext, BumpContext)>>();
            
        _sut = new OrderEventManager(
            _loggerMock.Object, 
            _pluginContextServiceMock.Object,
            _eventQueueManagerMock.Object);
    }
        
    /// <summary>
    /// Any order resolves to the given kitchen order, and Verifiable lets a later Verify() call
    /// check that this lookup was made.
    /// </summary>
    private void SetupPluginContext(IKitchenOrder kitchenOrder)
    {
        _pluginContextServiceMock
            .Setup(c => c.TryGetKitchenOrderByOrder(It.IsAny<IOrder>()))
            .Returns(kitchenOrder).Verifiable();
    }
}
