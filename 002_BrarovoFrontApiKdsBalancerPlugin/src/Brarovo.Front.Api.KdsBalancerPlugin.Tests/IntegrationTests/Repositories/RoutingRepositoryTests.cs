/*
 * Integration tests for RoutingRepository against the SQLite database shared through
 * RepositoryFixture. Each test builds OrderTerminalRouting objects with generated ids and item
 * routings. It writes them through Add, AddMany or Update, then reads them back with
 * GetWithItemsRouting or HasAny, or with raw SQL, and compares the result with the in-memory
 * objects. The database is not cleared between tests, so each test keeps its rows apart from the
 * others by using fresh order ids.
 */
using System;
using System.Linq;
using AutoFixture;
using Dapper;
using FluentAssertions;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.Repositories.Base;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.Repositories
{
    /// <summary>
    /// Tests in one xUnit collection run one after another rather than in parallel, so writes from
    /// these tests never overlap on the shared database file.
    /// </summary>
    [Collection("Repository collection")]
    public sealed class RoutingRepositoryTests
    {
        private readonly IDbContext _dbContext;
        private readonly IRoutingRepository _sut;

        public RoutingRepositoryTests(RepositoryFixture repositoryFixture)
        {
            _dbContext = repositoryFixture.DbContext;
            // The repository gets the fixture's own context and logger mock, so it works on the
            // same database whose schema InitializeAsync created.
            _sut = new RoutingRepository(repositoryFixture.DbContext, repositoryFixture.LoggerMock.Object);
        }

        [Fact]
        public void AddAndGetOrderTerminalRouting_AddingAndGettingOrderTerminalRoutingSuccessfully()
        {
            //Arrange
            var expected = CreateOrderTerminalRoutingWithItems();
            // The helper already attached three item routings, so this fourth one makes the round
            // trip cover four item rows.
            var itemRouting = OrderItemRouting.Create(
                Guid.NewGuid(), expected.Id, TestHelper.Fixture.Create<Data.Kitchen.KitchenOrderItemProcessingStatus>());
            expected.AddItemRouting(itemRouting);

            //Act
            _sut.Add(expected);

            //Assert
            var orderTerminalRoutings = _sut.GetWithItemsRouting(expected.OrderId);
            using (new FluentAssertions.Execution.AssertionScope())
            {
                orderTerminalRoutings.Should().HaveCount(1);
                // DateTime members only need to be within 1000 ms of the expected values, while
                // every other member must match exactly.
                orderTerminalRoutings.FirstOrDefault().Should().BeEquivalentTo(expected, options =>
                options.Using<DateTime>(ctx => ctx.Subject.Should()
                .BeCloseTo(ctx.Expectation, TimeSpan.FromMilliseconds(1000)))
                .WhenTypeIs<DateTime>());
            }
        }

        [Fact]
        public void AddAndGetOrderTerminalRoutingWithNoItems_AddingAndGettingOrderTerminalRoutingSuccessfully()
        {
            //Arrange
            var expected = CreateOrderTerminalRoutingWithNoItems();

            //Act
            _sut.Add(expected);

            //Assert
            var orderTerminalRoutings = _sut.GetWithItemsRouting(expected.OrderId);
            // An order routing with an empty item list must still come back as exactly one entry
            // whose item collection is empty.
            using (new FluentAssertions.Execution.AssertionScope())
            {
                orderTerminalRoutings.Should().HaveCount(1);
                orderTerminalRoutings.FirstOrDefault().Should().BeEquivalentTo(expected, options =>
                options.Using<DateTime>(ctx => ctx.Subject.Should()
                .BeCloseTo(ctx.Expectation, TimeSpan.FromMilliseconds(1000)))
                .WhenTypeIs<DateTime>());
            }
        }

        [Fact]
        public void RemoveOrderTerminalRouting_OrderTerminalRoutingExists_RemoveSuccessfully()
        {
            //Arrange
            var orderTerminalRouting = CreateOrderTerminalRoutingWithItems();
            _sut.Add(orderTerminalRouting);

            //Act
            _sut.Remove(orderTerminalRouting.OrderId);

            //Assert
            var orderTerminalRoutings = _sut.GetWithItemsRouting(orderTerminalRouting.OrderId);
            orderTerminalRoutings.Should().BeEmpty();
        }

        [Fact]
        public void HasAnyOrderTerminalRouting_OrderTerminalRoutingExists_ReturnTrue()
        {
            //Arrange
            var orderTerminalRouting = CreateOrderTerminalRoutingWithItems();
            _sut.Add(orderTerminalRouting);

            //Act
            var actual = _sut.HasAny(orderTerminalRouting.OrderId);

            //Assert
            actual.Should().BeTrue();
        }

        [Fact]
        public void HasAnyOrderTerminalRouting_OrderTerminalRoutingNotExists_ReturnFalse()
        {
            //Arrange
            var orderTerminalRouting = CreateOrderTerminalRoutingWithItems();

            //Act
            var actual = _sut.HasAny(orderTerminalRouting.OrderId);

            //Assert
            actual.Should().BeFalse();
        }

        [Fact]
        public void AddOrderTerminalRoutingWithNullEnum_CheckThatEnumIsNullInDb_AddingOrderTerminalRoutingWithNullEnumSuccessfully()
        {
            //Arrange
            var expected = CreateOrderTerminalRoutingWithItems();
            // Clearing the status makes the stored NextOrderStatus column NULL, which the raw
            // query below reads directly.
            expected.UpdateStatus(null);

            //Act
            _sut.Add(expected);

            //Assert
            KitchenOrderState? actualEnum;
            using (var connection = _dbContext.CreateConnection())
            {
                // Dapper reads the stored column directly instead of going through the repository,
                // with the Id bound as the Guid's string form; QueryFirst throws if no row
                // matches, so a missing insert also fails the test.
                actualEnum = connection.QueryFirst<KitchenOrderState?>(@"
                SELECT NextOrderStatus 
                FROM ""OrderTerminalRouting"" otr 
                WHERE Id = @Id",
                new { Id = expected.Id.ToString() });
            }

            actualEnum.Should().BeNull();
        }

        [Fact]
        public void AddManyOrderTerminalRouting_AddingManyOrderTerminalRoutingSuccessfully()
        {
            //Arrange
            var orderId = TestHelper.Fixture.Create<Guid>();
            // Three routings share one order id, so reading that order back must yield all three,
            // each carrying three item routings.
            var expected = Enumerable.Range(0, 3).Select(_ => CreateOrderTerminalRoutingWithItems(orderId)).ToList();

            //Act
            _sut.AddMany(expected);

            //Assert
            var orderTerminalRoutings = _sut.GetWithItemsRouting(orderId);
            using (new FluentAssertions.Execution.AssertionScope())
            {
                orderTerminalRoutings.Should().HaveCount(3);
                // The collection equivalence check does not require the rows to come back in
                // insertion order.
                orderTerminalRoutings.Should().BeEquivalentTo(expected, options =>
                options.Using<DateTime>(ctx => ctx.Subject.Should()
                .BeCloseTo(ctx.Expectation, TimeSpan.FromMilliseconds(1000)))
                .WhenTypeIs<DateTime>());
            }
        }

        [Fact]
        public void UpdateOrderTerminalRouting_UpdatingOrderTerminalRoutingSuccessfully()
        {
            //Arrange
            var expected = CreateOrderTerminalRoutingWithItems();
            _sut.Add(expected);
            // Add has already stored the original statuses, so clearing the order status and the
            // first item's status in memory gives Update two changes to persist.
            expected.UpdateStatus(null);
            expected.ItemRouting.FirstOrDefault().UpdateStatus(null);
            var orderTerminalRoutings = new[] { expected };

            //Act
            _sut.Update(orderTerminalRoutings);

            //Assert
            var actual = _sut.GetWithItemsRouting(expected.OrderId);
            actual.Should().BeEquivalentTo(orderTerminalRoutings, options =>
            options.Using<DateTime>(ctx => ctx.Subject.Should()
                .BeCloseTo(ctx.Expectation, TimeSpan.FromMilliseconds(1000)))
                .WhenTypeIs<DateTime>());
        }

        [Fact]
        public void UpdateOrderTerminalRouting_SameItemOnTwoTerminals_UpdatesOnlyGivenTerminal()
        {
            // Two terminal routings of one order hold an item routing with the same item id;
            // updating the first must leave the second's copy untouched.
            var orderId = Guid.NewGuid();
            var first = CreateOrderTerminalRoutingWithItems(orderId);
            var second = CreateOrderTerminalRoutingWithNoItems(orderId);
            // The second routing's item reuses the first routing's item id and status, but its
            // parent id is the second routing's id.
            second.AddItemRouting(OrderItemRouting.Create(first.ItemRouting[0].Id, second.Id, first.ItemRouting[0].NextItemStatus));
            _sut.AddMany(new[] { first, second });

            // Only the first routing's item is cleared, and only the first routing is passed to
            // Update.
            first.ItemRouting[0].UpdateStatus(null);
            _sut.Update(new[] { first });

            // The second routing's item in memory still holds the original status, so the stored
            // value must equal it.
            _sut.GetWithItemsRouting(orderId).Single(r => r.Id == second.Id).ItemRouting.Single().NextItemStatus
                .Should().Be(second.ItemRouting[0].NextItemStatus);
        }

        /// <summary>
        /// Builds a routing with a new Guid id, the given order id or a random one, random strings
        /// and state, and three item routings whose parent id is this routing's id.
        /// </summary>
        private static OrderTerminalRouting CreateOrderTerminalRoutingWithItems(Guid? orderId = null)
        {
            var expected = OrderTerminalRouting.Create(
                Guid.NewGuid(), orderId ?? TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<string>(),
                TestHelper.Fixture.Create<KitchenOrderState>(),
                TestHelper.Fixture.Create<string>());

            foreach (var _ in Enumerable.Range(0, 3))
            {
                var itemRouting = OrderItemRouting.Create(
                    Guid.NewGuid(), expected.Id, TestHelper.Fixture.Create<Data.Kitchen.KitchenOrderItemProcessingStatus>());
                expected.AddItemRouting(itemRouting);
            }

            return expected;
        }

        /// <summary>
        /// Same as the helper above, but the routing has no item routings, for tests that attach
        /// items themselves or need an empty list.
        /// </summary>
        private static OrderTerminalRouting CreateOrderTerminalRoutingWithNoItems(Guid? orderId = null)
        {
            var expected = OrderTerminalRouting.Create(
                Guid.NewGuid(), orderId ?? TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<string>(),
                TestHelper.Fixture.Create<KitchenOrderState>(),
                TestHelper.Fixture.Create<string>());

            return expected;
        }
    }
}
