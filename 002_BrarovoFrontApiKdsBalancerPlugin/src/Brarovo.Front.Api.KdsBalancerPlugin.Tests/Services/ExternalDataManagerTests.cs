/*
 * Unit tests for ExternalDataManager, which reads kitchen-order external data either from an
 * order's own attached items or by asking IPluginContextService for a key. Each test builds an
 * order with KitchenOrderBuilder, optionally attaches a JSON payload under the state or data key,
 * and optionally primes the service mock through Setup_TryGetKitchenOrderExternalDataByKey. The
 * tests then check either the returned value or how often the service lookup ran. Taken together,
 * the request tests expect the service to be asked only when the internal-only flag is false and
 * the order carries nothing under the requested key.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

using Builders;
using Moq;
using System;
using System.Collections.Generic;
using FluentAssertions;
using KdsBalancerPlugin.Models.Dto.Adapter;
using KdsBalancerPlugin.Models.Enums;
using KdsBalancerPlugin.Services;
using KdsBalancerPlugin.Services.Contracts;
using Newtonsoft.Json;
using Xunit;

public sealed class ExternalDataManagerTests
{
    /// <summary>
    /// The skip-car tests use this both as the lookup key and as the value the mock returns, so any
    /// non-null payload counts as present.
    /// </summary>
    private const string IsSkipCarKey = "IsSkipCarKey";
    /// <summary>
    /// The key under which a shown date is stored as an external data item, and the key the service
    /// mock answers for in the GetDateShown tests.
    /// </summary>
    private const string DateKey = "DATE_SHOWN";
    /// <summary>
    /// A key the manager does not look for, used to show that an unrelated item does not yield a
    /// date.
    /// </summary>
    private const string SomeKey = "SomeKey";
    private const string SomeData = "SomeData";
    /// <summary>
    /// Prefix shared by the state and data keys below, so these strings must match what the manager
    /// builds for each ExternalDataType.
    /// </summary>
    private const string ExternalDataKeyBase = "Brarovo.Front.Api.KDSBalancePlugin";
    private readonly ExternalDataManager _sut;
    private readonly Mock<IPluginLogger> _loggerMock;
    private readonly Mock<IPluginContextService> _pluginContextServiceMock;
    /// <summary>
    /// Resolves to "Brarovo.Front.Api.KDSBalancePlugin.States"; payloads stored here are read for
    /// ExternalDataType.State.
    /// </summary>
    private readonly string _stateKey = $"{ExternalDataKeyBase}.States";
    /// <summary>
    /// Resolves to "Brarovo.Front.Api.KDSBalancePlugin.Data"; payloads stored here are read for
    /// ExternalDataType.Data.
    /// </summary>
    private readonly string _dataKey = $"{ExternalDataKeyBase}.Data";

    /// <summary>
    /// xUnit builds a new instance of the class for each test, so every test gets fresh mocks and
    /// no setups or recorded calls leak between tests.
    /// </summary>
    public ExternalDataManagerTests()
    {
        _loggerMock = new Mock<IPluginLogger>();
        _pluginContextServiceMock = new Mock<IPluginContextService>();
        _sut = new ExternalDataManager(_loggerMock.Object, _pluginContextServiceMock.Object);
    }

    #region GetKitchenOrderData

    [Fact]
    public void GetKitchenOrderData_EmptyDataInOrder_ReturnsNull()
    {
        // Only the order's Id reaches the manager below, and the service mock has no setup in this
        // test, so there is nothing for the id overload to return.
        var order = new KitchenOrderBuilder(Guid.NewGuid()).Build(false);

        var result =
            _sut.GetKitchenOrderData<KitchenOrderData>(order.Id, ExternalDataType.Data,
                nameof(GetKitchenOrderData_EmptyDataInOrder_ReturnsNull));

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().BeNull();
        }
    }

    [Fact]
    public void GetKitchenOrderData_EmptyStateInOrder_ReturnsNull()
    {
        // Same as the data case but for the state key, with no service setup.
        var order = new KitchenOrderBuilder(Guid.NewGuid()).Build(false);

        var result =
            _sut.GetKitchenOrderData<KitchenOrderStateData>(order.Id, ExternalDataType.State,
                nameof(GetKitchenOrderData_EmptyStateInOrder_ReturnsNull));

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().BeNull();
        }
    }

    [Fact]
    public void GetKitchenOrderData_GetEmptyDataButOrderHasState_ReturnsNull()
    {
        // The state payload is attached to the order, but only the Id is passed and no service
        // setup exists. The test shows that the Id overload does not see items attached by the
        // builder.
        var data = JsonConvert.SerializeObject(Create_KitchenOrderStateData());

        var order = new KitchenOrderBuilder(Guid.NewGuid())
            .WithExternalDataItem(_stateKey, data, true)
            .Build(false);

        var result = _sut.GetKitchenOrderData<KitchenOrderData>(order.Id, ExternalDataType.Data,
            nameof(GetKitchenOrderData_GetEmptyDataButOrderHasState_ReturnsNull));

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().BeNull();
        }
    }

    [Fact]
    public void GetKitchenOrderData_GetEmptyStateButOrderHasData_ReturnsNull()
    {
        // The mirror of the previous test: the data payload is on the order while State is
        // requested by Id.
        var data = JsonConvert.SerializeObject(Create_KitchenOrderData());

        var order = new KitchenOrderBuilder(Guid.NewGuid())
            .WithExternalDataItem(_dataKey, data, true)
            .Build(false);

        var result =
            _sut.GetKitchenOrderData<KitchenOrderStateData>(order.Id, ExternalDataType.State,
                nameof(GetKitchenOrderData_GetEmptyStateButOrderHasData_ReturnsNull));

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().BeNull();
        }
    }

    [Fact]
    public void GetKitchenOrderData_GetStateById_ReturnsState()
    {
        var externalState = Create_KitchenOrderStateData();
        var externalSerializedState = JsonConvert.SerializeObject(externalState);

        var order = new KitchenOrderBuilder(Guid.NewGuid())
            .WithExternalDataItem(_stateKey, externalSerializedState, true)
            .Build(false);

        // The by-Id overload can only find data through the service, so the mock must answer for
        // _stateKey; without this setup the result would match the empty-state tests.
        Setup_TryGetKitchenOrderExternalDataByKey(externalSerializedState, _stateKey);

        var result =
            _sut.GetKitchenOrderData<KitchenOrderStateData>(order.Id, ExternalDataType.State,
                nameof(GetKitchenOrderData_GetStateById_ReturnsState));

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().NotBeNull();
        }
    }

    [Fact]
    public void GetKitchenOrderData_GetDataById_ReturnsData()
    {
        var externalData = Create_KitchenOrderData();
        var externalSerializedData = JsonConvert.SerializeObject(externalData);

        var order = new KitchenOrderBuilder(Guid.NewGuid())
            .WithExternalDataItem(_dataKey, externalSerializedData, true)
            .Build(false);

        // Primes the service for _dataKey so the Id lookup returns the same serialized payload
        // that was attached to the order.
        Setup_TryGetKitchenOrderExternalDataByKey(externalSerializedData, _dataKey);

        var result =
            _sut.GetKitchenOrderData<KitchenOrderData>(order.Id, ExternalDataType.Data,
                nameof(GetKitchenOrderData_GetDataById_ReturnsData));

        using (new FluentAssertions.Execution.AssertionScope())
        {
            // The payload comes back from JSON, so the checks below compare each scalar field with
            // the source object rather than comparing references.
            result.Should().NotBeNull();
            result.Queue.Should().Be(externalData.Queue);
            result.Hash.Should().Be(externalData.Hash);
            result.State.Should().Be(externalData.State);            
        }
    }

    [Fact]
    public void GetKitchenOrderData_GetDataByOrder_ReturnsData()
    {
        var externalData = Create_KitchenOrderData();
        var externalSerializedData = JsonConvert.SerializeObject(externalData);

        // No service setup here: with the order overload and internal-only false, the payload must
        // come from the order's own item under _dataKey.
        var order = new KitchenOrderBuilder(Guid.NewGuid())
            .WithExternalDataItem(_dataKey, externalSerializedData, true)
            .Build(false);

        var result =
            _sut.GetKitchenOrderData<KitchenOrderData>(order, ExternalDataType.Data, false,
                nameof(GetKitchenOrderData_GetDataByOrder_ReturnsData));

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().NotBeNull();
            result.Queue.Should().Be(externalData.Queue);
            result.Hash.Should().Be(externalData.Hash);
            result.State.Should().Be(externalData.State);
        }
    }

    [Fact]
    public void GetKitchenOrderData_GetStateByOrder_ReturnsState()
    {
        var externalState = Create_KitchenOrderStateData();
        var externalSerializedState = JsonConvert.SerializeObject(externalState);

        // As in the data case, only the order's attached state item can supply the result, since
        // the mock is not primed.
        var order = new KitchenOrderBuilder(Guid.NewGuid())
            .WithExternalDataItem(_stateKey, externalSerializedState, true)
            .Build(false);

        var result =
            _sut.GetKitchenOrderData<KitchenOrderStateData>(order, ExternalDataType.State, false,
                nameof(GetKitchenOrderData_GetStateByOrder_ReturnsState));

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().NotBeNull();
        }
    }

    [Fact]
    public void GetKitchenOrderDataString_GetState_ReturnsString()
    {
        var externalState = Create_KitchenOrderStateData();
        var externalSerializedState = JsonConvert.SerializeObject(externalState);

        var order = new KitchenOrderBuilder(Guid.NewGuid())
            .WithExternalDataItem(_stateKey, externalSerializedState, true)
            .Build(false);

        // Returns the raw stored string instead of a deserialized object; the test only checks
        // that something was found under _stateKey.
        var result =
            _sut.GetKitchenOrderDataString(order, ExternalDataType.State, false,
                nameof(GetKitchenOrderDataString_GetState_ReturnsString));

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().NotBeNull();
        }
    }

    [Fact]
    public void GetKitchenOrderDataString_GetData_ReturnsString()
    {
        var externalData = Create_KitchenOrderData();
        var externalSerializedData = JsonConvert.SerializeObject(externalData);

        var order = new KitchenOrderBuilder(Guid.NewGuid())
            .WithExternalDataItem(_dataKey, externalSerializedData, true)
            .Build(false);

        var result =
            _sut.GetKitchenOrderDataString(order, ExternalDataType.Data, false,
                nameof(GetKitchenOrderDataString_GetData_ReturnsString));

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().NotBeNull();          
        }
    }

    #endregion

    #region IsSkipCar

    [Fact]
    public void IsSkipCar_HasData_ReturnsTrue()
    {
        var orderId = Guid.NewGuid();

        // The mock returns the literal "IsSkipCarKey" for that key, and any non-null string is
        // expected to make IsSkipCar true.
        Setup_TryGetKitchenOrderExternalDataByKey(IsSkipCarKey, IsSkipCarKey);

        // The setup answers only for the key "IsSkipCarKey", so the expected result depends on the
        // manager asking for exactly that key by Guid.
        var result = _sut.IsSkipCar(orderId, nameof(IsSkipCar_HasData_ReturnsTrue));

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().BeTrue();
        }
    }

    [Fact]
    public void IsSkipCar_NoData_ReturnsFalse()
    {
        var orderId = Guid.NewGuid();

        // A null payload for the same key is expected to give false.
        Setup_TryGetKitchenOrderExternalDataByKey(null, IsSkipCarKey);

        var result = _sut.IsSkipCar(orderId, nameof(IsSkipCar_NoData_ReturnsFalse));

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().BeFalse();
        }
    }

    #endregion

    #region GetDateShown

    [Fact]
    public void GetDateShown_NoExternalData_ReturnsNull()
    {
        // An order with no external items at all; GetDateShown is called with its default second
        // argument, so the service is not expected to fill the gap.
        var order = new KitchenOrderBuilder(Guid.NewGuid()).Build(false);

        var result = _sut.GetDateShown(order);

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().BeNull();
        }
    }

    [Fact]
    public void GetDateShown_KeyNotFound_ReturnsNull()
    {
        // An item exists but under SomeKey, so no date is found.
        var order = new KitchenOrderBuilder(Guid.NewGuid()).WithExternalDataItem(SomeKey, SomeData, true).Build(false);

        var result = _sut.GetDateShown(order);

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().BeNull();
        }
    }

    [Fact]
    public void GetDateShown_InvalidData_ReturnsNull()
    {
        // The key is right but "SomeData" cannot be parsed as a date, so null is expected instead
        // of an exception.
        var order = new KitchenOrderBuilder(Guid.NewGuid()).WithExternalDataItem(DateKey, SomeData, true).Build(false);

        var result = _sut.GetDateShown(order);

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().BeNull();
        }
    }

    [Fact]
    public void GetDateShown_CorrectData_ReturnsDate()
    {
        // DateTime.Now.ToString() uses the current culture and drops fractional seconds, so the
        // parsed value cannot equal Now exactly.
        var now = DateTime.Now.ToString();
        var order = new KitchenOrderBuilder(Guid.NewGuid()).WithExternalDataItem(DateKey, now, true).Build(false);

        var result = _sut.GetDateShown(order);

        using (new FluentAssertions.Execution.AssertionScope())
        {
            result.Should().NotBeNull();
            // Comparing strings formatted the same way avoids the sub-second mismatch that
            // comparing DateTime values would hit.
            result.ToString().Should().Be(now);
        }
    }

    #region requestExternalData

    [Fact]
    public void GetDateShown_InternalOnlyTrue_HasExternalData_ShouldNotRequestExternalData()
    {
        var now = DateTime.Now.ToString();
        // Here the date is stored JSON-serialized, so it is wrapped in quotes, unlike the raw
        // string in the previous test. These request tests only verify calls and never look at the
        // result.
        var order = new KitchenOrderBuilder(Guid.NewGuid())
            .WithExternalDataItem(DateKey, JsonConvert.SerializeObject(now), true)
            .Build(false);

        Setup_TryGetKitchenOrderExternalDataByKey(now, DateKey);

        _sut.GetDateShown(order);

        // Verification is on the order-based overload with this exact order instance; a call
        // through the Guid overload would not be counted here.
        _pluginContextServiceMock.Verify(s => s.TryGetKitchenOrderExternalDataByKey(order, DateKey), Times.Never);
    }

    [Fact]
    public void GetDateShown_InternalOnlyTrue_HasNoExternalData_ShouldNotRequestExternalData()
    {
        var now = DateTime.Now.ToString();
        var order = new KitchenOrderBuilder(Guid.NewGuid()).Build(false);

        // The mock is primed even though the order is empty, so a zero call count shows the lookup
        // was skipped, not that it failed to match.
        Setup_TryGetKitchenOrderExternalDataByKey(now, DateKey);

        _sut.GetDateShown(order);

        _pluginContextServiceMock.Verify(s => s.TryGetKitchenOrderExternalDataByKey(order, DateKey), Times.Never);
    }

    [Fact]
    public void GetDateShown_InternalOnlyFalse_HasExternalData_ShouldNotRequestExternalData()
    {
        var now = DateTime.Now.ToString();
        var order = new KitchenOrderBuilder(Guid.NewGuid())
            .WithExternalDataItem(DateKey, JsonConvert.SerializeObject(now), true)
            .Build(false);

        Setup_TryGetKitchenOrderExternalDataByKey(now, DateKey);

        // Passing false still gives no lookup when the order already holds the date, since the
        // order's own item is enough.
        _sut.GetDateShown(order, false);

        _pluginContextServiceMock.Verify(s => s.TryGetKitchenOrderExternalDataByKey(order, DateKey), Times.Never);
    }

    [Fact]
    public void GetDateShown_InternalOnlyFalse_HasNoExternalData_ShouldRequestExternalData()
    {
        var now = DateTime.Now.ToString();
        var order = new KitchenOrderBuilder(Guid.NewGuid()).Build(false);

        Setup_TryGetKitchenOrderExternalDataByKey(now, DateKey);
        
        // Internal-only false plus an empty order is the one combination where the manager is
        // expected to fall back to the service.
        _sut.GetDateShown(order, false);

        // Times.Once also checks that the fallback runs a single time per call, not once per retry
        // or per key attempt.
        _pluginContextServiceMock.Verify(s => s.TryGetKitchenOrderExternalDataByKey(order, DateKey), Times.Once);
    }

    #endregion
    #endregion

    #region requestExternalData

    [Fact]
    public void GetKitchenOrderDataString_InternalOnlyTrue_HasExternalData_ShouldNotRequestExternalData()
    {
        var externalData = Create_KitchenOrderData();
        var externalSerializedData = JsonConvert.SerializeObject(externalData);

        var order = new KitchenOrderBuilder(Guid.NewGuid())
            .WithExternalDataItem(_dataKey, externalSerializedData, true)
            .Build(false);

        // In the request tests the setup only lets a call succeed if it happens; the Verify below
        // carries the actual assertion.
        Setup_TryGetKitchenOrderExternalDataByKey(externalSerializedData, _dataKey);

        // Internal-only true with data on the order: the order's item is used and the service is
        // not touched.
        _sut.GetKitchenOrderDataString(order, ExternalDataType.Data, true,
            nameof(GetKitchenOrderDataString_InternalOnlyTrue_HasExternalData_ShouldNotRequestExternalData));

        _pluginContextServiceMock.Verify(s => s.TryGetKitchenOrderExternalDataByKey(order, _dataKey), Times.Never);
    }

    [Fact]
    public void GetKitchenOrderDataString_InternalOnlyTrue_HasNoExternalData_ShouldNotRequestExternalData()
    {
        var externalData = Create_KitchenOrderData();
        var externalSerializedData = JsonConvert.SerializeObject(externalData);

        var order = new KitchenOrderBuilder(Guid.NewGuid()).Build(false);

        Setup_TryGetKitchenOrderExternalDataByKey(externalSerializedData, _dataKey);

        // Internal-only true on an empty order still gives no lookup, so the method returns
        // whatever the order lacks instead of falling back.
        _sut.GetKitchenOrderDataString(order, ExternalDataType.Data, true,
            nameof(GetKitchenOrderDataString_InternalOnlyTrue_HasNoExternalData_ShouldNotRequestExternalData));

        _pluginContextServiceMock.Verify(s => s.TryGetKitchenOrderExternalDataByKey(order, _dataKey), Times.Never);
    }

    [Fact]
    public void GetKitchenOrderDataString_InternalOnlyFalse_HasExternalData_ShouldNotRequestExternalData()
    {
        var externalData = Create_KitchenOrderData();
        var externalSerializedData = JsonConvert.SerializeObject(externalData);

        var order = new KitchenOrderBuilder(Guid.NewGuid())
            .WithExternalDataItem(_dataKey, externalSerializedData, true)
            .Build(false);

        Setup_TryGetKitchenOrderExternalDataByKey(externalSerializedData, _dataKey);

        // Internal-only false but the order already has data, so there is no fallback.
        _sut.GetKitchenOrderDataString(order, ExternalDataType.Data, false,
            nameof(GetKitchenOrderDataString_InternalOnlyFalse_HasExternalData_ShouldNotRequestExternalData));

        _pluginContextServiceMock.Verify(s => s.TryGetKitchenOrderExternalDataByKey(order, _dataKey), Times.Never);
    }

    [Fact]
    public void GetKitchenOrderDataString_InternalOnlyFalse_HasNoExternalData_ShouldRequestExternalData()
    {
        var externalData = Create_KitchenOrderData();
        var externalSerializedData = JsonConvert.SerializeObject(externalData);

        var order = new KitchenOrderBuilder(Guid.NewGuid()).Build(false);

        Setup_TryGetKitchenOrderExternalDataByKey(externalSerializedData, _dataKey);

        // Empty order and internal-only false is the only case in this group expected to reach the
        // service, exactly once.
        _sut.GetKitchenOrderDataString(order, ExternalDataType.Data, false,
            nameof(GetKitchenOrderDataString_InternalOnlyFalse_HasNoExternalData_ShouldRequestExternalData));

        _pluginContextServiceMock.Verify(s => s.TryGetKitchenOrderExternalDataByKey(order, _dataKey), Times.Once);
    }

    [Fact]
    public void GetKitchenOrderData_InternalOnlyTrue_HasExternalData_ShouldNotRequestExternalData()
    {
        var externalData = Create_KitchenOrderData();
        var externalSerializedData = JsonConvert.SerializeObject(externalData);

        var order = new KitchenOrderBuilder(Guid.NewGuid())
            .WithExternalDataItem(_dataKey, externalSerializedData, true)
            .Build(false);

        Setup_TryGetKitchenOrderExternalDataByKey(externalSerializedData, _dataKey);

        // The generic overload is expected to follow the same fallback rules as
        // GetKitchenOrderDataString for each flag and data combination tested here.
        _sut.GetKitchenOrderData<KitchenOrderData>(order, ExternalDataType.Data, true,
            nameof(GetKitchenOrderData_InternalOnlyTrue_HasExternalData_ShouldNotRequestExternalData));

        _pluginContextServiceMock.Verify(s => s.TryGetKitchenOrderExternalDataByKey(order, _dataKey), Times.Never);
    }

    [Fact]
    public void GetKitchenOrderData_InternalOnlyTrue_HasNoExternalData_ShouldNotRequestExternalData()
    {
        var externalData = Create_KitchenOrderData();
        var externalSerializedData = JsonConvert.SerializeObject(externalData);

        var order = new KitchenOrderBuilder(Guid.NewGuid()).Build(false);

        Setup_TryGetKitchenOrderExternalDataByKey(externalSerializedData, _dataKey);

        _sut.GetKitchenOrderData<KitchenOrderData>(order, ExternalDataType.Data, true,
            nameof(GetKitchenOrderData_InternalOnlyTrue_HasNoExternalData_ShouldNotRequestExternalData));

        _pluginContextServiceMock.Verify(s => s.TryGetKitchenOrderExternalDataByKey(order, _dataKey), Times.Never);
    }

    [Fact]
    public void GetKitchenOrderData_InternalOnlyFalse_HasExternalData_ShouldNotRequestExternalData()
    {
        var externalData = Create_KitchenOrderData();
        var externalSerializedData = JsonConvert.SerializeObject(externalData);

        var order = new KitchenOrderBuilder(Guid.NewGuid())
            .WithExternalDataItem(_dataKey, externalSerializedData, true)
            .Build(false);

        Setup_TryGetKitchenOrderExternalDataByKey(externalSerializedData, _dataKey);

        _sut.GetKitchenOrderData<KitchenOrderData>(order, ExternalDataType.Data, false,
            nameof(GetKitchenOrderData_InternalOnlyFalse_HasExternalData_ShouldNotRequestExternalData));

        _pluginContextServiceMock.Verify(s => s.TryGetKitchenOrderExternalDataByKey(order, _dataKey), Times.Never);
    }

    [Fact]
    public void GetKitchenOrderData_InternalOnlyFalse_HasNoExternalData_ShouldRequestExternalData()
    {
        var externalData = Create_KitchenOrderData();
        var externalSerializedData = JsonConvert.SerializeObject(externalData);

        var order = new KitchenOrderBuilder(Guid.NewGuid()).Build(false);

        Setup_TryGetKitchenOrderExternalDataByKey(externalSerializedData, _dataKey);

        // The fallback is expected to be asked with _dataKey; a lookup under another key would
        // leave this Verify at zero calls.
        _sut.GetKitchenOrderData<KitchenOrderData>(order, ExternalDataType.Data, false,
            nameof(GetKitchenOrderData_InternalOnlyFalse_HasNoExternalData_ShouldRequestExternalData));

        _pluginContextServiceMock.Verify(s => s.TryGetKitchenOrderExternalDataByKey(order, _dataKey), Times.Once);
    }

    #endregion

    #region util

    /// <summary>
    /// Lists are set to empty collections so the JSON carries empty arrays. The other fields keep
    /// their defaults, which the round-trip checks above compare.
    /// </summary>
    private KitchenOrderData Create_KitchenOrderData()
    {
        return new KitchenOrderData
        {
            Actions = new List<KVSAction>(),
            Items = new List<KitchenOrderItemData>()
        };
    }

    /// <summary>
    /// Likewise, the state payload serializes with empty history and item-state arrays.
    /// </summary>
    private KitchenOrderStateData Create_KitchenOrderStateData()
    {
        return new KitchenOrderStateData
        {
            StateHistory = new List<StateHistory>(),
            ItemStates = new List<KitchenItemState>()
        };
    }

    /// <summary>
    /// Primes both service overloads so the manager gets the same answer whether it looks up by
    /// Guid or by order; a null externalData models "not found".
    /// </summary>
    private void Setup_TryGetKitchenOrderExternalDataByKey(string? externalData, string key)
    {
        // It.IsAny matches any id, so tests need not know the Guid the manager passes; only the
        // key must match exactly.
        _pluginContextServiceMock.Setup(pc => pc.TryGetKitchenOrderExternalDataByKey(It.IsAny<Guid>(), key))
            .Returns(externalData);

        // The order-based overload is the one the request tests verify, so without this setup
        // those calls would go to the mock's default instead of the primed payload.
        _pluginContextServiceMock.Setup(pc => pc.TryGetKitchenOrderExternalDataByKey(It.IsAny<Brarovo.Front.Api.Data.Kitchen.IKitchenOrder>(), key))
            .Returns(externalData);
    }

    #endregion
}
