/*
 * Integration tests for HistoryRepository, run against the database context of a fixture shared by
 * the "Repository collection". Each test writes order or order-item history through Add or AddMany
 * and reads it back through one of the Get methods, then checks counts, field values or ordering.
 * Every test uses freshly generated order and terminal ids, so records written by other tests in
 * the same collection do not match its queries. Date comparisons allow up to one second of
 * difference between stored and expected values.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.Repositories;
using System;
using System.Linq;
using AutoFixture;
using FluentAssertions;
using FluentAssertions.Execution;
using global::Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using global::Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using global::Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories;
using global::Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using global::Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using global::Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.Repositories.Base;
using Xunit;
using ApiKitchen = global::Brarovo.Front.Api.Data.Kitchen;

[Collection("Repository collection")]
public sealed class HistoryRepositoryTests
{
    public HistoryRepositoryTests(RepositoryFixture repositoryFixture)
    {
        // xUnit injects the collection fixture, so the database context and logger mock are shared
        // across tests, while each test instance builds its own repository over them.
        _sut = new HistoryRepository(repositoryFixture.DbContext, repositoryFixture.LoggerMock.Object);
    }

    [Fact]
    public void AddAndGetOrderHistory_AddingAndGettingOrderHistorySuccessfully()
    {
        var expected = TestHelper.Fixture.Create<OrderHistory>();

        _sut.Add(expected);
        var result = _sut.GetOrderHistory(expected.OrderId);

        using var scope = new AssertionScope();

        result.Should().HaveCount(1);
        // The equivalence check compares every member of the stored record with the generated one,
        // but accepts any DateTime member within one second of the expected value.
        result.FirstOrDefault().Should().BeEquivalentTo(expected, options => options.Using<DateTime>(ctx =>
                ctx.Subject.Should().BeCloseTo(ctx.Expectation, TimeSpan.FromSeconds(1)))
            .WhenTypeIs<DateTime>());
    }

    [Fact]
    public void GetOrderItemsHistory_OrderItemsHistoryNotExists_ReturnEmptyResult()
    {
        var orderId = TestHelper.Fixture.Create<Guid>();

        var result = _sut.GetOrderItemsHistory(orderId);

        result.Should().BeEmpty();
    }

    [Fact]
    public void GetTerminalLastOrdersData_OrdersHistoryNotExists_ReturnEmptyResult()
    {
        var terminalId = TestHelper.Fixture.Create<string>();
        var lastOrdersCount = TestHelper.Fixture.Create<int>();

        var result = _sut.GetTerminalLastOrdersData(terminalId, lastOrdersCount);

        result.Should().BeEmpty();
    }

    [Fact]
    public void GetOrderHistory_OrderHistoryNotExists_ReturnEmptyResult()
    {
        var orderId = TestHelper.Fixture.Create<Guid>();

        var result = _sut.GetOrderHistory(orderId);

        result.Should().BeEmpty();
    }

    [Fact]
    public void AddManyAndGetOrderItemsHistory_AddingAndGettingOrderItemsHistorySuccessfully()
    {
        var orderId = TestHelper.Fixture.Create<Guid>();
        // Range(default, 3) yields 0, 1 and 2, so three item records are built that share one
        // order id and have their own random item ids, names, statuses and dates.
        var expected = Enumerable.Range(default, 3).Select(i => OrderItemHistory.Create(
                TestHelper.Fixture.Create<Guid>(),
                orderId,
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<string>(),
                TestHelper.Fixture.Create<ApiKitchen.KitchenOrderItemProcessingStatus>(),
                TestHelper.Fixture.Create<DateTime>()))
            .ToList();

        _sut.AddMany(expected);
        var result = _sut.GetOrderItemsHistory(orderId);

        using var scope = new AssertionScope();

        result.Should().HaveCount(expected.Count());
        result.Should().BeEquivalentTo(expected, options => options.Using<DateTime>(ctx =>
                ctx.Subject.Should().BeCloseTo(ctx.Expectation, TimeSpan.FromSeconds(1)))
            .WhenTypeIs<DateTime>());
    }

    [Fact]
    public void GetTerminalLastOrdersData_OrdersDataExists_ReturnTerminalLastOrdersData()
    {
        var terminalId = TestHelper.Fixture.Create<string>();
        // The same four-element range drives both loops, so four orders each get four history
        // entries, giving sixteen records for one terminal.
        var resultRange = Enumerable.Range(default, 4);

        foreach (var _ in resultRange)
        {
            var orderId = TestHelper.Fixture.Create<Guid>();
            foreach (var __ in resultRange)
            {
                var expected = OrderHistory.Create(
                    TestHelper.Fixture.Create<Guid>(),
                    orderId,
                    terminalId,
                    TestHelper.Fixture.Create<KitchenOrderState>(),
                    TestHelper.Fixture.Create<DateTime>());
                _sut.Add(expected);
            }
        }

        // This record has a random terminal id of its own, so it must not be counted for the
        // terminal under test.
        var expectedForNotImportantTerminal = OrderHistory.Create(
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<Guid>(),
            TestHelper.Fixture.Create<string>(),
            TestHelper.Fixture.Create<KitchenOrderState>(),
            TestHelper.Fixture.Create<DateTime>());
        _sut.Add(expectedForNotImportantTerminal);

        var result = _sut.GetTerminalLastOrdersData(terminalId, 20);

        // The expected count is four, one per order rather than one per record, so the
        // repository's result groups history by order, and a limit of 20 leaves all four orders
        // in.
        result.Should().HaveCount(resultRange.Count());
    }

    [Fact]
    public void GetTerminalLastOrdersData_MoreOrdersThanCount_ReturnLatest()
    {
        var terminalId = TestHelper.Fixture.Create<string>();
        // Ten records with distinct order ids are stamped at minutes 0 through 9 after start, each
        // with the default order state.
        var start = DateTime.Now;
        foreach (var i in Enumerable.Range(0, 10))
            _sut.Add(OrderHistory.Create(Guid.NewGuid(), Guid.NewGuid(), terminalId, default, start.AddMinutes(i)));

        var result = _sut.GetTerminalLastOrdersData(terminalId, 3);

        // With a limit of 3, only the entries at minutes 9, 8 and 7 may come back, newest first
        // and in exactly that order.
        result.Select(h => h.Date).Should().Equal(start.AddMinutes(9), start.AddMinutes(8), start.AddMinutes(7));
    }

    /// <summary>
    /// The repository under test, used through its interface.
    /// </summary>
    private readonly IHistoryRepository _sut;
}
