/*
 * Unit tests for TerminalService, which reads the plugin configuration to answer terminal status
 * and order-history requests and calls the web client to change a terminal's status. Each test
 * fills a configuration, optionally sets history results on the mocks, builds the service through
 * GetSut and checks the result. GetTerminalStatus and GetTerminalOrdersHistory receive a
 * four-element tuple whose first element is the request serialized with Newtonsoft.Json, and they
 * return a JSON string. ChangeTerminalStatus takes a request object and returns a response object.
 */
using AutoFixture;
using FluentAssertions;
using FluentAssertions.Execution;
using Moq;
using Newtonsoft.Json;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.History;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Requests;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Responses;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

public sealed partial class TerminalServiceTests
{
    /// <summary>
    /// Mocked collaborators passed to the service; xUnit creates a fresh class instance per test,
    /// so setups and recorded calls never leak between tests.
    /// </summary>
    private readonly Mock<IPluginLogger> _loggerMock;
    private readonly Mock<IHistoryManager> _historyManagerMock;
    private readonly Mock<IConfigurationManager> _configurationManagerMock;
    private readonly Mock<IBraratroWebClient> _braratroWebClientMock;

    /// <summary>
    /// Only creates loose mocks with no setups; each test adds the setups it needs before calling
    /// GetSut.
    /// </summary>
    public TerminalServiceTests()
    {
        _loggerMock = new Mock<IPluginLogger>();
        _historyManagerMock = new Mock<IHistoryManager>();
        _configurationManagerMock = new Mock<IConfigurationManager>();
        _braratroWebClientMock = new Mock<IBraratroWebClient>();
    }

    #region GetTerminalStatus

    /// <summary>
    /// The request slot holds an arbitrary fixture string rather than serialized JSON, so the
    /// service cannot read a request and must return an empty string instead of an error payload.
    /// </summary>
    [Fact]
    public void GetTerminalStatus_NotValidRequest_ReturnsEmptyString()
    {
        //Arrange
        var config = TestHelper.Fixture.Create<PluginConfiguration>();
        SetupConfigurationManager(config);

        var terminal = TestHelper.Fixture.Create<Terminal>();
        config.Terminals.Add(terminal);

        // Tuple order is request JSON, then a string, an int and a Guid; only the first element
        // carries the request in these tests, and the other three are random.
        var context = (TestHelper.Fixture.Create<string>(), TestHelper.Fixture.Create<string>(), TestHelper.Fixture.Create<int>(), TestHelper.Fixture.Create<Guid>());

        var sut = GetSut();

        //Act
        var response = sut.GetTerminalStatus(context);

        //Assert
        response.Should().Be(string.Empty);
    }

    /// <summary>
    /// A request that parses but names an unknown terminal must yield a serialized response with
    /// Error set, not an empty string.
    /// </summary>
    [Fact]
    public void GetTerminalStatus_TerminalNotFound_ReturnsErrorResponse()
    {
        //Arrange
        var config = TestHelper.Fixture.Create<PluginConfiguration>();
        SetupConfigurationManager(config);

        var terminal = TestHelper.Fixture.Create<Terminal>();
        config.Terminals.Add(terminal);

        // The fixture-generated code is practically never equal to any terminal code in the
        // configuration, since AutoFixture strings embed a new Guid.
        var request = new TerminalStatusRequest
        {
            Code = TestHelper.Fixture.Create<string>()
        };
        var context = (JsonConvert.SerializeObject(request), TestHelper.Fixture.Create<string>(), TestHelper.Fixture.Create<int>(), TestHelper.Fixture.Create<Guid>());

        var sut = GetSut();

        //Act
        var response = sut.GetTerminalStatus(context);

        //Assert
        _configurationManagerMock.Verify(m => m.GetConfiguration(), Times.Once);

        // AssertionScope collects every failing assertion inside it and reports them together at
        // dispose, rather than stopping at the first failure.
        using (new AssertionScope())
        {
            response.Should().NotBe(string.Empty);

            // The JSON string is parsed back to check its fields, which also proves the output is
            // valid TerminalStatusResponse JSON.
            var terminalStatusResponse = JsonConvert.DeserializeObject<TerminalStatusResponse>(response);
            terminalStatusResponse.Should().NotBeNull();
            terminalStatusResponse!.Error.Should().BeTrue();
        }
    }

    /// <summary>
    /// Covers the success path: the response must copy every listed setting of the matched
    /// terminal.
    /// </summary>
    [Fact]
    public void GetTerminalStatus_TerminalWasFound_ReturnsValidResponse()
    {
        //Arrange
        var config = TestHelper.Fixture.Create<PluginConfiguration>();
        SetupConfigurationManager(config);

        var terminal = TestHelper.Fixture.Create<Terminal>();
        config.Terminals.Add(terminal);

        // Using the code of the terminal just added to the configuration guarantees a match.
        var request = new TerminalStatusRequest
        {
            Code = terminal.Code
        };
        var context = (JsonConvert.SerializeObject(request), TestHelper.Fixture.Create<string>(), TestHelper.Fixture.Create<int>(), TestHelper.Fixture.Create<Guid>());

        var sut = GetSut();

        //Act
        var response = sut.GetTerminalStatus(context);

        //Assert
        _configurationManagerMock.Verify(m => m.GetConfiguration(), Times.Once);

        using (new AssertionScope())
        {
            response.Should().NotBe(string.Empty);

            var terminalStatusResponse = JsonConvert.DeserializeObject<TerminalStatusResponse>(response);
            terminalStatusResponse.Should().NotBeNull();
            terminalStatusResponse!.Error.Should().BeFalse();

            terminalStatusResponse.Id.Should().Be(terminal.Id);
            terminalStatusResponse.Code.Should().Be(terminal.Code);
            terminalStatusResponse.IsActive.Should().Be(terminal.IsActive);
            terminalStatusResponse.ShowOrderSource.Should().Be(terminal.ShowOrderSource);
            // BeEquivalentTo compares the order-source collection by content, because after the
            // JSON round trip it is a new instance.
            terminalStatusResponse.OrderSourceToShow.Should().BeEquivalentTo(terminal.OrderSourceToShow);
            terminalStatusResponse.ShowOrderType.Should().Be(terminal.ShowOrderType);
            terminalStatusResponse.ShowOrderSection.Should().Be(terminal.ShowOrderSection);
            terminalStatusResponse.ShowOrderItemPackingType.Should().Be(terminal.ShowOrderItemPackingType);
            terminalStatusResponse.ShowQueueCode.Should().Be(terminal.ShowQueueCode);
            terminalStatusResponse.ShowNonRevenuePayments.Should().Be(terminal.ShowNonRevenuePayments);
            terminalStatusResponse.ShowCancelledOrders.Should().Be(terminal.ShowCancelledOrders);
            terminalStatusResponse.TerminalMode.Should().Be(terminal.TerminalMode);
            terminalStatusResponse.BumpAllMultiOrders.Should().Be(terminal.BumpAllMultiOrders);
            terminalStatusResponse.ShowTagForDishesInTheCombo.Should().Be(terminal.ShowTagForDishesInTheCombo);
        }
    }

    #endregion

    #region ChangeTerminalStatus

    /// <summary>
    /// The terminal comes from ModelsHelper.CreateEmptyTerminal with only ChangeQueueStatus
    /// switched on, and it is the sole terminal in the configuration.
    /// </summary>
    [Fact]
    public void ChangeTerminalStatus_TerminalSwitchesQueuesButHasNoOrdersPredicate_ChangesItsStatus()
    {
        var terminal = ModelsHelper.CreateEmptyTerminal();
        terminal.ChangeQueueStatus = true;
        SetupConfigurationManager(PluginConfigurationHelper.Create(terminals: new List<Terminal> { terminal }));

        // Deactivation is requested, so the expected outcome is IsActive false without an error.
        var response = GetSut().ChangeTerminalStatus(new SetTerminalStatusRequest { TerminalCode = terminal.Code, IsActive = false });

        using (new AssertionScope())
        {
            response.Error.Should().BeFalse();
            response.IsActive.Should().BeFalse();
            // The web client must be called exactly once, with the terminal's code and Status
            // false; the second argument is expected to be null.
            _braratroWebClientMock.Verify(c => c.SetTerminalStatus(It.Is<SetTerminalStatusWebRequest>(r => r.TerminalCode == terminal.Code && !r.Status), null), Times.Once);
        }
    }

    #endregion

    #region GetTerminalOrdersHistory

    /// <summary>
    /// Same invalid-request case as for status: the string is not a request, so the result is empty
    /// and history is never queried.
    /// </summary>
    [Fact]
    public void GetLastOrders_NotValidRequest_ReturnsEmptyString()
    {
        //Arrange
        var config = TestHelper.Fixture.Create<PluginConfiguration>();
        SetupConfigurationManager(config);

        var terminal = TestHelper.Fixture.Create<Terminal>();
        config.Terminals.Add(terminal);

        var context = (TestHelper.Fixture.Create<string>(), TestHelper.Fixture.Create<string>(), TestHelper.Fixture.Create<int>(), TestHelper.Fixture.Create<Guid>());

        var sut = GetSut();

        //Act
        var response = sut.GetTerminalOrdersHistory(context);

        //Assert
        response.Should().Be(string.Empty);
        // Times.Never checks that request parsing happens before any history lookup.
        _historyManagerMock.Verify(h => h.GetTerminalHistory(It.IsAny<string>(), It.IsAny<int>()), Times.Never);
    }

    /// <summary>
    /// An unknown terminal code must produce an error payload, and the history manager must not be
    /// consulted at all.
    /// </summary>
    [Fact]
    public void GetLastOrders_TerminalNotFound_ReturnsErrorResponse()
    {
        //Arrange
        var config = TestHelper.Fixture.Create<PluginConfiguration>();
        SetupConfigurationManager(config);

        var terminal = TestHelper.Fixture.Create<Terminal>();
        config.Terminals.Add(terminal);

        // Count is fixed at 20 so the request is well formed; only the terminal code decides the
        // outcome here.
        var request = new GetTerminalOrdersHistoryRequest
        {
            TerminalCode = TestHelper.Fixture.Create<string>(),
            Count = 20
        };
        var context = (JsonConvert.SerializeObject(request), TestHelper.Fixture.Create<string>(), TestHelper.Fixture.Create<int>(), TestHelper.Fixture.Create<Guid>());

        var sut = GetSut();

        //Act
        var response = sut.GetTerminalOrdersHistory(context);

        //Assert
        _configurationManagerMock.Verify(m => m.GetConfiguration(), Times.Once);
        // Confirms the terminal lookup in the configuration comes before any history lookup and
        // stops the flow on a miss.
        _historyManagerMock.Verify(h => h.GetTerminalHistory(It.IsAny<string>(), It.IsAny<int>()), Times.Never);

        using (new AssertionScope())
        {
            response.Should().NotBe(string.Empty);

            var getTerminalOrdersHistoryResponse = JsonConvert.DeserializeObject<GetTerminalOrdersHistoryResponse>(response);
            getTerminalOrdersHistoryResponse.Should().NotBeNull();
            getTerminalOrdersHistoryResponse!.Error.Should().BeTrue();
        }
    }

    /// <summary>
    /// A known terminal with no recorded orders is still a success: Error false and an empty
    /// OrdersHistory, not null.
    /// </summary>
    [Fact]
    public void GetLastOrders_TerminalWasFound_EmptyOrderHistory_ReturnsValidResponse()
    {
        //Arrange
        var config = TestHelper.Fixture.Create<PluginConfiguration>();
        SetupConfigurationManager(config);

        var terminal = TestHelper.Fixture.Create<Terminal>();
        config.Terminals.Add(terminal);

        var request = new GetTerminalOrdersHistoryRequest
        {
            TerminalCode = terminal.Code,
            Count = 20
        };
        var context = (JsonConvert.SerializeObject(request), TestHelper.Fixture.Create<string>(), TestHelper.Fixture.Create<int>(), TestHelper.Fixture.Create<Guid>());

        // The history mock returns an empty array for any code and count.
        SetupHistoryManager(Array.Empty<OrderHistoryDto>());

        var sut = GetSut();

        //Act
        var response = sut.GetTerminalOrdersHistory(context);

        //Assert
        _configurationManagerMock.Verify(m => m.GetConfiguration(), Times.Once);

        using (new AssertionScope())
        {
            response.Should().NotBe(string.Empty);

            var getTerminalOrdersHistoryResponse = JsonConvert.DeserializeObject<GetTerminalOrdersHistoryResponse>(response);
            getTerminalOrdersHistoryResponse.Should().NotBeNull();
            getTerminalOrdersHistoryResponse!.Error.Should().BeFalse();
            // BeEmpty fails on null, so the service must serialize an empty collection.
            getTerminalOrdersHistoryResponse.OrdersHistory.Should().BeEmpty();
        }
    }

    /// <summary>
    /// A known terminal with two recorded orders, each carrying one state entry for this terminal
    /// and two items, must come back unchanged.
    /// </summary>
    [Fact]
    public void GetLastOrders_TerminalWasFound_ReturnsValidResponse()
    {
        //Arrange
        var config = TestHelper.Fixture.Create<PluginConfiguration>();
        SetupConfigurationManager(config);

        var terminal = TestHelper.Fixture.Create<Terminal>();
        config.Terminals.Add(terminal);

        var request = new GetTerminalOrdersHistoryRequest
        {
            TerminalCode = terminal.Code,
            Count = 20
        };
        var context = (JsonConvert.SerializeObject(request), TestHelper.Fixture.Create<string>(), TestHelper.Fixture.Create<int>(), TestHelper.Fixture.Create<Guid>());

        // Dates, ids, states and items are random fixture values; equality after serialization
        // only holds if every field survives the JSON round trip.
        var orderHistory = new[]
        {
            new OrderHistoryDto(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                TestHelper.Fixture.Create<DateTime>(),
                new OrderStateHistoryDto(
                    TestHelper.Fixture.Create<DateTime>(),
                    TestHelper.Fixture.Create<KitchenOrderState>(),
                    terminal.Code
                ),
                TestHelper.Fixture.CreateMany<OrderItemHistoryDto>(2).ToArray()
            ),
            new OrderHistoryDto(
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<int>(),
                TestHelper.Fixture.Create<DateTime>(),
                new OrderStateHistoryDto(
                    TestHelper.Fixture.Create<DateTime>(),
                    TestHelper.Fixture.Create<KitchenOrderState>(),
                    terminal.Code
                ),
                TestHelper.Fixture.CreateMany<OrderItemHistoryDto>(2).ToArray()
            )
        };
        SetupHistoryManager(orderHistory);

        var sut = GetSut();

        //Act
        var response = sut.GetTerminalOrdersHistory(context);

        //Assert
        _configurationManagerMock.Verify(m => m.GetConfiguration(), Times.Once);

        using (new AssertionScope())
        {
            response.Should().NotBe(string.Empty);

            var getTerminalOrdersHistoryResponse = JsonConvert.DeserializeObject<GetTerminalOrdersHistoryResponse>(response);
            getTerminalOrdersHistoryResponse.Should().NotBeNull();
            getTerminalOrdersHistoryResponse!.Error.Should().BeFalse();
            // Structural equivalence checks nested state and item records member by member, since
            // deserialized objects are new instances.
            getTerminalOrdersHistoryResponse.OrdersHistory.Should().BeEquivalentTo(orderHistory);
        }
    }

    /// <summary>
    /// The setup matches any terminal code and any count, so these tests do not check which
    /// arguments the service passes to GetTerminalHistory.
    /// </summary>
    private void SetupHistoryManager(IList<OrderHistoryDto> orderHistory)
    {
        _historyManagerMock.Setup(h => h.GetTerminalHistory(It.IsAny<string>(), It.IsAny<int>()))
                           .Returns(orderHistory);
    }

    #endregion

    /// <summary>
    /// Builds the service under test from the current mock objects; call it after the mock setups,
    /// because the mocks act on the setups they hold when called.
    /// </summary>
    private TerminalService GetSut()
    {
        return new TerminalService(_loggerMock.Object, _configurationManagerMock.Object, _braratroWebClientMock.Object, _historyManagerMock.Object);
    }

    /// <summary>
    /// Builds a queue with random code, ids and name; only the active flag is chosen by the caller.
    /// </summary>
    private static Queue CreateQueue(bool isAcitve)
    {
        return new Queue
        {
            Code = TestHelper.Fixture.Create<int>(),
            Id = TestHelper.Fixture.Create<string>(),
            TypeId = TestHelper.Fixture.Create<string>(),
            Name = TestHelper.Fixture.Create<string>(),
            IsActive = isAcitve
        };
    }

    /// <summary>
    /// Wraps the given queues in a group with random code, id, name and priority; with no arguments
    /// the group gets an empty queue list.
    /// </summary>
    private static QueueGroup CreateQueueGroup(params Queue[] queues)
    {
        return new QueueGroup
        {
            Code = TestHelper.Fixture.Create<int>(),
            Id = TestHelper.Fixture.Create<string>(),
            Name = TestHelper.Fixture.Create<string>(),
            Priority = TestHelper.Fixture.Create<int>(),
            Queues = queues.ToList()
        };
    }
}
