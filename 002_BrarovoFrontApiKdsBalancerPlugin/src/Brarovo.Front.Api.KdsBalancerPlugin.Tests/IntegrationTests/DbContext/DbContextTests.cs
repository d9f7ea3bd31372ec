/*
 * Integration tests that run DbContext against a real SQLite database file. They check that schema
 * creation builds the seven plugin tables, that it can be repeated without error, and that
 * ClearOldData deletes rows by their DateCreated. The constructor builds the context from a
 * connection string for DbContextTests.db, a mocked logger and settings whose history clearing
 * depth is fixed at 24, and DisposeAsync deletes that file after each test. The clearing tests
 * call InitSchemaAsync, use FillData to write one row per table with a chosen DateCreated, call
 * ClearOldData, then count the rows left in each table.
 */
using System.Reflection;
using AutoFixture;
using Dapper;
using FluentAssertions;
using FluentAssertions.Execution;
using Moq;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.KdsBalancerPlugin.Database;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Helpers;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.DbContext;

/// <summary>
/// Implementing IAsyncLifetime makes xUnit call DisposeAsync after each test, and xUnit builds a
/// new instance per test, so every test gets a fresh context over a newly created file.
/// </summary>
public sealed class DbContextTests : IAsyncLifetime
{
    /// <summary>
    /// The constructor's connection string and the cleanup in DisposeAsync both use this file name,
    /// so they must agree or the file is left behind between tests.
    /// </summary>
    private const string DbName = "DbContextTests.db";

    private readonly IDbContext _sut;

    public DbContextTests()
    {
        var settings = CreateSettings();
        var pluginLogger = new Mock<IPluginLogger>();

        // Database.DbContext is written out because the enclosing test namespace also ends in
        // DbContext, so the bare name would bind to that namespace instead of the class.
        _sut = new Database.DbContext(DatabaseHelper.GetDbConnectionString(DbName), pluginLogger.Object, settings);
    }

    /// <summary>
    /// The query compares the number of sqlite_master tables whose names match the seven entity
    /// class names with 7. SQLite yields 1 or 0 for that comparison, which Dapper reads as a bool.
    /// The names come from nameof, so a table is counted only when it is named exactly like its
    /// entity class.
    /// </summary>
    [Fact]
    public async Task InitSchema_InitSuccessfully()
    {
        // arrange
        var tablesExistsSql = @$"SELECT 7 = (
    SELECT COUNT(name)
    FROM sqlite_master
    WHERE type='table' AND name IN ('{nameof(OrderTerminalRouting)}',
                                    '{nameof(OrderItemRouting)}',
                                    '{nameof(Order)}',
                                    '{nameof(OrderHistory)}',
                                    '{nameof(OrderItem)}',
                                    '{nameof(OrderItemHistory)}',
                                    '{nameof(OrderItemSlip)}')
);";

        // act
        await _sut.InitSchemaAsync();

        // assert
        using var connection = _sut.CreateConnection();
        var result = await connection.ExecuteScalarAsync<bool>(tablesExistsSql);

        result.Should().BeTrue();
    }

    [Fact]
    public async Task InitSchemaTwice_InitSuccessfullyWithoutExceptions()
    {
        // arrange

        // act
        var ex = await Record.ExceptionAsync(async () =>
        {
            // The second call runs against tables that already exist, so this checks that schema
            // creation can be repeated. Record.ExceptionAsync captures any throw so the assertion
            // can report it.
            await _sut.InitSchemaAsync();
            await _sut.InitSchemaAsync();
        });

        // assert
        ex.Should().BeNull();
    }

    [Fact]
    public async Task ClearOldData_ClearOldDataSuccessfully()
    {
        // arrange
        await _sut.InitSchemaAsync();

        // Rows dated 1.1 days ago (26.4 hours) are expected to count as old under the settings
        // from CreateSettings, where historyClearingDepth is 24. The assertions below require
        // every table to be empty after clearing.
        var yesterday = DateTime.UtcNow.AddDays(-1.1);
        await FillData(yesterday);

        // act
        await _sut.ClearOldData();

        // assert
        int actualOrdersCount;
        int actualOrderItemsCount;
        int actualOrderTerminalRoutingItemsCount;
        int actualOrderItemRoutingItemsCount;
        int actualOrderHistoryEntityItemsCount;
        int actualOrderItemHistoryEntityItemsCount;
        int actualOrderItemSlipItemsCount;

        // Counts are read on a fresh connection after ClearOldData has finished, with one scalar
        // query per table, each named by its entity's TableName.
        using (var conn = _sut.CreateConnection())
        {
            actualOrdersCount = conn.ExecuteScalar<int>($"SELECT count(*) FROM {Order.TableName}");
            actualOrderItemsCount = conn.ExecuteScalar<int>($"SELECT count(*) FROM {OrderItem.TableName}");
            actualOrderTerminalRoutingItemsCount = conn.ExecuteScalar<int>($"SELECT count(*) FROM {OrderTerminalRouting.TableName}");
            actualOrderItemRoutingItemsCount = conn.ExecuteScalar<int>($"SELECT count(*) FROM {OrderItemRouting.TableName}");
            actualOrderHistoryEntityItemsCount = conn.ExecuteScalar<int>($"SELECT count(*) FROM {OrderHistory.TableName}");
            actualOrderItemHistoryEntityItemsCount = conn.ExecuteScalar<int>($"SELECT count(*) FROM {OrderItemHistory.TableName}");
            actualOrderItemSlipItemsCount = conn.ExecuteScalar<int>($"SELECT count(*) FROM {OrderItemSlip.TableName}");
        }

        // AssertionScope collects every failed count and reports them together when the scope is
        // disposed, rather than stopping at the first mismatch.
        using var scope = new AssertionScope();
        actualOrdersCount.Should().Be(0);
        actualOrderItemsCount.Should().Be(0);
        actualOrderTerminalRoutingItemsCount.Should().Be(0);
        actualOrderItemRoutingItemsCount.Should().Be(0);
        actualOrderHistoryEntityItemsCount.Should().Be(0);
        actualOrderItemHistoryEntityItemsCount.Should().Be(0);
        actualOrderItemSlipItemsCount.Should().Be(0);
    }

    [Fact]
    public async Task ClearOldData_NoDataForClear_ExecuteSuccessfully()
    {
        // arrange
        await _sut.InitSchemaAsync();

        // Rows dated 0.1 days ago (2.4 hours) are expected to survive clearing, so each table must
        // still hold exactly the one row that FillData inserted.
        var yesterday = DateTime.UtcNow.AddDays(-0.1);
        await FillData(yesterday);

        // act
        await _sut.ClearOldData();

        // assert
        int actualOrdersCount;
        int actualOrderItemsCount;
        int actualOrderTerminalRoutingItemsCount;
        int actualOrderItemRoutingItemsCount;
        int actualOrderHistoryEntityItemsCount;
        int actualOrderItemHistoryEntityItemsCount;
        int actualOrderItemSlipItemsCount;

        using (var conn = _sut.CreateConnection())
        {
            actualOrdersCount = conn.ExecuteScalar<int>($"SELECT count(*) FROM {Order.TableName}");
            actualOrderItemsCount = conn.ExecuteScalar<int>($"SELECT count(*) FROM {OrderItem.TableName}");
            actualOrderTerminalRoutingItemsCount = conn.ExecuteScalar<int>($"SELECT count(*) FROM {OrderTerminalRouting.TableName}");
            actualOrderItemRoutingItemsCount = conn.ExecuteScalar<int>($"SELECT count(*) FROM {OrderItemRouting.TableName}");
            actualOrderHistoryEntityItemsCount = conn.ExecuteScalar<int>($"SELECT count(*) FROM {OrderHistory.TableName}");
            actualOrderItemHistoryEntityItemsCount = conn.ExecuteScalar<int>($"SELECT count(*) FROM {OrderItemHistory.TableName}");
            actualOrderItemSlipItemsCount = conn.ExecuteScalar<int>($"SELECT count(*) FROM {OrderItemSlip.TableName}");
        }

        using var scope = new AssertionScope();
        actualOrdersCount.Should().Be(1);
        actualOrderItemsCount.Should().Be(1);
        actualOrderTerminalRoutingItemsCount.Should().Be(1);
        actualOrderItemRoutingItemsCount.Should().Be(1);
        actualOrderHistoryEntityItemsCount.Should().Be(1);
        actualOrderItemHistoryEntityItemsCount.Should().Be(1);
        actualOrderItemSlipItemsCount.Should().Be(1);
    }

    /// <summary>
    /// Inserts one row into each of the seven tables, with DateCreated overwritten to the given
    /// time whatever its age. Most entities come straight from AutoFixture. The order item points
    /// to the inserted order's Id, and the item routing to the inserted terminal routing's Id.
    /// </summary>
    private async Task FillData(DateTime yesterday)
    {
        var localOrder = TestHelper.Fixture.Create<Order>();
        // DateCreated is set before InsertData because the INSERT text is rendered from the
        // object's current property values.
        SetDateCreated(ref localOrder, nameof(Order.DateCreated), yesterday);
        await InsertData(localOrder, Order.TableName);

        // OrderItem.Create is used instead of AutoFixture so the item's order reference is the Id
        // of the order inserted just above.
        var localOrderItem = OrderItem.Create(
            TestHelper.Fixture.Create<Guid>(),
            localOrder.Id,
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<decimal>(),
            TestHelper.Fixture.Create<string>(),
            TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus>(),
            TestHelper.Fixture.Create<bool>(),
            false);
        SetDateCreated(ref localOrderItem, nameof(OrderItem.DateCreated), yesterday);
        await InsertData(localOrderItem, OrderItem.TableName);

        var localOrderTerminalRouting = TestHelper.Fixture.Create<OrderTerminalRouting>();
        SetDateCreated(ref localOrderTerminalRouting, nameof(OrderTerminalRouting.DateCreated), yesterday);
        await InsertData(localOrderTerminalRouting, OrderTerminalRouting.TableName);

        // The routing is created with the Id of the terminal routing inserted above, which links
        // the two rows.
        var localOrderItemRouting = OrderItemRouting.Create(
            TestHelper.Fixture.Create<Guid>(),
            localOrderTerminalRouting.Id,
            TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus>());
        SetDateCreated(ref localOrderItemRouting, nameof(OrderItemRouting.DateCreated), yesterday);
        await InsertData(localOrderItemRouting, OrderItemRouting.TableName);

        var localOrderHistory = TestHelper.Fixture.Create<OrderHistory>();
        SetDateCreated(ref localOrderHistory, nameof(OrderHistory.DateCreated), yesterday);
        await InsertData(localOrderHistory, OrderHistory.TableName);

        var localOrderItemHistory = TestHelper.Fixture.Create<OrderItemHistory>();
        SetDateCreated(ref localOrderItemHistory, nameof(OrderItemHistory.DateCreated), yesterday);
        await InsertData(localOrderItemHistory, OrderItemHistory.TableName);

        var localOrderItemSlip = TestHelper.Fixture.Create<OrderItemSlip>();
        SetDateCreated(ref localOrderItemSlip, nameof(OrderItemSlip.DateCreated), yesterday);
        await InsertData(localOrderItemSlip, OrderItemSlip.TableName);
    }

    /// <summary>
    /// Renders a complete INSERT statement as text, with QueryHelpers&lt;TModel&gt; supplying the
    /// column list and a VALUES clause built from the model, so no Dapper parameters are bound.
    /// Each call opens and disposes its own connection.
    /// </summary>
    private async Task InsertData<TModel>(TModel model, string tableName) where TModel : class
    {
        var sql = $@"
INSERT INTO {tableName}
({QueryHelpers<TModel>.ColumnNames})
VALUES
{QueryHelpers<TModel>.GetColumnValues(model)}
";

        using var conn = _sut.CreateConnection();
        await conn.ExecuteAsync(sql);
    }

    /// <summary>
    /// Writes newValue into the named public instance property through reflection. If the type has
    /// no such property, GetProperty returns null and the null-forgiving access throws.
    /// </summary>
    private static void SetDateCreated<TModel>(ref TModel model, string propertyName, DateTime newValue)
    {
        var property = model!.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
        // PropertyInfo.SetValue throws if the property has no setter or its type cannot accept a
        // DateTime.
        property!.SetValue(model, newValue); // Устанавливаем новое значение
    }

    /// <summary>
    /// Builds an order through Order.Create with a new Guid and fixture values, then adds three
    /// items through AddItem. Each item refers to the order's Id and has both trailing flags set to
    /// false.
    /// </summary>
    private static Order CreateOrderDataWithItems()
    {
        var data = Order.Create(
            Guid.NewGuid(),
            TestHelper.Fixture.Create<int>(),
            TestHelper.Fixture.Create<OrderStatus>(),
            TestHelper.Fixture.Create<KitchenOrderState>(),
            TestHelper.Fixture.Create<bool>());

        // Enumerable.Range(0, 3) only sets the number of iterations, and the loop value is not
        // read.
        foreach (int unused in Enumerable.Range(0, 3))
        {
            var item = OrderItem.Create(
                Guid.NewGuid(),
                data.Id,
                Guid.NewGuid(),
                TestHelper.Fixture.Create<decimal>(),
                TestHelper.Fixture.Create<string>(),
                TestHelper.Fixture.Create<KitchenOrderItemProcessingStatus>(),
                false,
                false);

            data.AddItem(item);
        }

        return data;
    }

    /// <summary>
    /// Nothing is prepared before a test, because each test that needs tables calls InitSchemaAsync
    /// itself.
    /// </summary>
    public Task InitializeAsync()
    {
        return Task.CompletedTask;
    }

    public Task DisposeAsync()
    {
        // All tests share DbContextTests.db, so deleting it after each test keeps rows left by one
        // test out of the counts of the next.
        DatabaseHelper.DeleteDatabase(DbName);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Most values are random AutoFixture data, since nothing in these tests reads them.
    /// historyClearingDepth is fixed at 24 because the clearing tests choose their timestamps, 1.1
    /// and 0.1 days back, against it. Cache clearing settings are given zeros.
    /// </summary>
    private static PluginSettings CreateSettings()
    {
        var pluginName = TestHelper.Fixture.Create<string>();
        var balancingMode = TestHelper.Fixture.Create<BalancingMode>();
        // CreateMany yields AutoFixture's default count of three parameter sets, which are turned
        // into a list for the settings.
        var balancingSettings = Enumerable
            .ToList(TestHelper.Fixture.CreateMany<BalancingParameters>());
        var specialGrillTemplatePath = TestHelper.Fixture.Create<string>();
        var pickListTemplatePath = TestHelper.Fixture.Create<string>();
        var clearTimeoutSec = TestHelper.Fixture.Create<int>();
        var useReceiptTemplate = TestHelper.Fixture.Create<bool>();
        var compilePrintTemplates = TestHelper.Fixture.Create<bool>();
        var configurationUpdatePeriodSec = TestHelper.Fixture.Create<int>();
        var isEnabled = TestHelper.Fixture.Create<bool>();
        var logLevel = TestHelper.Fixture.Create<Microsoft.Extensions.Logging.LogLevel>();
        var historyClearingDepth = 24;
        var cacheClearingSettings = new CacheClearingSettings(0, 0);

        // Arguments are passed by position, so their order must match the PluginSettings
        // constructor.
        return new PluginSettings(
            pluginName,
            balancingMode,
            balancingSettings,
            specialGrillTemplatePath,
            pickListTemplatePath,
            clearTimeoutSec,
            useReceiptTemplate,
            compilePrintTemplates,
            configurationUpdatePeriodSec,
            isEnabled,
            logLevel,
            historyClearingDepth,
            cacheClearingSettings);
    }
}
