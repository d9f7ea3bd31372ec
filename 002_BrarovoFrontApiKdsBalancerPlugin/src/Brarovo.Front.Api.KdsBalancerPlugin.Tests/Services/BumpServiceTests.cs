/*
 * Tests BumpService built over Moq mocks of its logger, plugin context, event queue and terminal
 * router. The test makes the context return a prepared kitchen order and the router allow the
 * bump. It then feeds in a serialized bump request and checks that exactly one bump event is
 * queued.
 */
using AutoFixture;

using Moq;

using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Bump;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;


using System;

using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;

using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

/// <summary>
/// Tests for <see cref="BumpService"/>.
/// </summary>
public sealed class BumpServiceTests
{
    private readonly Mock<IPluginLogger> _loggerMock = new();
    private readonly Mock<IPluginContextService> _pluginContextServiceMock = new();
    private readonly Mock<IEventQueueManager<(EventContext, BumpContext)>> _eventQueueManagerMock = new();
    private readonly Mock<ITerminalRouter> _terminalRouterMock = new();
    private readonly Mock<IConfigurationManager> _configurationManagerMock = new();
    private readonly BumpService _sut;

    /// <summary>
    /// xUnit creates a new class instance, and so fresh mocks, for each test, so setups do not leak
    /// between tests.
    /// </summary>
    public BumpServiceTests()
    {
        _sut = new BumpService(_loggerMock.Object, _pluginContextServiceMock.Object, _eventQueueManagerMock.Object, _terminalRouterMock.Object);
    }

    [Fact]
    public void ProcessRequest_JsonRequestCouldBeBumped_EnqueuesBumpEvent()
    {
        var kitchenOrder = ModelsHelper.CreateKitchenOrder();
        SetupPluginContext(kitchenOrder);
        var request = CreateBumpRequest();
        // Moq matches these exact arguments. A call with any other arguments returns false, the
        // default for bool.
        _terminalRouterMock.Setup(r => r.CouldBeBumped(request.OrderId, request.TerminalCode, false)).Returns(true);

        // The request arrives as JSON text produced by Newtonsoft.Json, so the service must parse
        // it.
        _sut.ProcessRequest((Newtonsoft.Json.JsonConvert.SerializeObject(request), "plugin", 1, Guid.Empty));

        // The event must carry the same kitchen order instance the context mock returned, plus the
        // request's order id and terminal code.
        _eventQueueManagerMock.Verify(q => q.Enqueue(It.Is<(EventContext, BumpContext)>(e =>
            e.Item1.KitchenOrder == kitchenOrder && e.Item2.OrderId == request.OrderId && e.Item2.TerminalCode == request.TerminalCode)), Times.Once);
    }

    private void SetupPluginContext(IKitchenOrder kitchenOrder)
    {
        // Any Guid returns the prepared order, so the test does not depend on which id the service
        // looks up.
        _pluginContextServiceMock.Setup(s => s.TryGetKitchenOrderById(It.IsAny<Guid>()))
            .Returns(kitchenOrder)
            .Verifiable();
    }

    private static BumpRequest CreateBumpRequest()
    {
        // AutoFixture supplies an arbitrary order id and terminal code.
        return new BumpRequest
        {
            NeedToClear = false,
            OrderId = TestHelper.Fixture.Create<Guid>(),
            TerminalCode = TestHelper.Fixture.Create<string>()
        };
    }
}
