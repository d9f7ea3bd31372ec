/*
 * Integration tests check BalanceResultRepository against the DbContext and logger mock supplied
 * by RepositoryFixture. AddOrUpdate must insert a record keyed by kitchen order id and overwrite
 * it when called again with the same id. Get must return the stored fields and a balance result
 * that deserializes back to its runtime type. Each test builds its entity through
 * CreateBalanceResult, which wraps an IBalanceResult under a given or freshly generated Guid.
 * Every test therefore writes rows under new ids into the shared context.
 */
using System;
using System.Collections.Generic;
using AutoFixture;
using FluentAssertions;
using FluentAssertions.Execution;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.BalanceResult;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer.KitchenItem;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.Repositories.Base;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Xunit;
using Record = Xunit.Record;
using Entities = Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.Repositories;

/// <summary>
/// Tests in this named xUnit collection do not run in parallel with each other and receive the
/// fixture injected into the constructor.
/// </summary>
[Collection("Repository collection")]
public sealed class BalanceResultRepositoryTests {
    private readonly IBalanceResultRepository _sut;

    public BalanceResultRepositoryTests(RepositoryFixture repositoryFixture) {
        // xUnit builds a new instance per test, so each test gets its own repository over the
        // fixture's DbContext.
        _sut = new BalanceResultRepository(repositoryFixture.DbContext, repositoryFixture.LoggerMock.Object);
    }

    [Fact]
    public void Add_DoesntThrow() {
        var balanceResult = CreateBalanceResult();
        // Record.Exception captures any exception instead of letting it fail the test, so the
        // assertion below states that none was thrown.
        var exception = Record.Exception(() => _sut.AddOrUpdate(balanceResult));

        exception.Should().BeNull();
    }

    [Fact]
    public void AddThenUpdate_DoesntThrow() {
        var balanceResult = CreateBalanceResult();
        _sut.AddOrUpdate(balanceResult);

        // The same KitchenOrderId with new AutoFixture content forces the second AddOrUpdate onto
        // the update path for an existing row.
        var updatedBalanceResult = CreateBalanceResult(balanceResult.KitchenOrderId);
        var exception = Record.Exception(() => _sut.AddOrUpdate(updatedBalanceResult));

        exception.Should().BeNull();
    }

    [Fact]
    public void AddThenUpdate_JsonUpdated() {
        var balanceResult = CreateBalanceResult();
        _sut.AddOrUpdate(balanceResult);

        var updatedBalanceResult = CreateBalanceResult(balanceResult.KitchenOrderId);
        _sut.AddOrUpdate(updatedBalanceResult);

        // Reading back after both writes must yield the second JSON, which shows the row was
        // overwritten rather than kept or duplicated.
        var retreivedBalanceResult = _sut.Get(balanceResult.KitchenOrderId);
        retreivedBalanceResult.BalanceResultJson.Should().Be(updatedBalanceResult.BalanceResultJson);
    }

    [Fact]
    public void Get_BalanceResultIsAddedToDb_ThenSuccessfulyRetreived() {
        var balanceResult = CreateBalanceResult();
        _sut.AddOrUpdate(balanceResult);

        var retreivedBalanceResult = _sut.Get(balanceResult.KitchenOrderId);
        // AssertionScope collects every failed assertion below and reports them together when it
        // is disposed.
        using var scope = new AssertionScope();
        retreivedBalanceResult.Should().NotBeNull();
        retreivedBalanceResult.KitchenOrderId.Should().Be(balanceResult.KitchenOrderId);
        retreivedBalanceResult.BalanceResultJson.Should().Be(balanceResult.BalanceResultJson);
        // DateCreated is compared for exact equality, so the stored value must come back
        // unchanged.
        retreivedBalanceResult.DateCreated.Should().Be(balanceResult.DateCreated);
    }

    [Fact]
    public void Get_IBalanceResult_DeserializesSuccessfuly() {
        var balanceResult = CreateByOrderBalanceResult();
        Entities.BalanceResult balanceResultEntity;
        // A null id makes CreateBalanceResult generate a new Guid, and the hand-built
        // ByOrderBalanceResult replaces the AutoFixture default.
        balanceResultEntity = CreateBalanceResult(null, balanceResult);
        _sut.AddOrUpdate(balanceResultEntity);

        var retreivedBalanceResult = _sut.Get(balanceResultEntity.KitchenOrderId);
        using var scope = new AssertionScope();
        var balanceResultData = retreivedBalanceResult.GetBalanceResult();
        // BeOfType checks the exact type, so reading through the interface must restore
        // ByOrderBalanceResult and not another IBalanceResult.
        balanceResultData.Should().BeOfType(balanceResult.GetType());
        // RespectingRuntimeTypes compares nested values by their actual types. ComparingByMembers
        // compares these types member by member instead of through their own Equals. WithTracing
        // adds the comparison path to failure messages.
        balanceResultData.Should().BeEquivalentTo(
            balanceResult,
            options => options.RespectingRuntimeTypes()
                .ComparingByMembers<ByOrderBalanceResult>()
                .ComparingByMembers<KitchenOrderItemGroupsByOrderBalanceInfo>()
                .ComparingByMembers<QueueData>()
                .ComparingByMembers<Queue>()
                .WithTracing()
        );
    }


    private Entities.BalanceResult CreateBalanceResult(
                Guid? kitchenOrderId = null,
        IBalanceResult? balanceResult = null) {
        // Without an explicit result, an AutoFixture-populated ByDishBalanceResult is used.
        balanceResult ??= TestHelper.Fixture.Create<ByDishBalanceResult>();
        return Entities.BalanceResult.Create(kitchenOrderId ?? Guid.NewGuid(), balanceResult);
    }

    private static ByOrderBalanceResult CreateByOrderBalanceResult() {
        // The three queues differ in id, code, name, type and production place, so a field swapped
        // or lost in the round trip shows up as a mismatch.
        var queue1 = new Queue {
            Id = Guid.NewGuid().ToString(),
            Code = 227,
            Name = "Name1",
            TypeId = "Type1",
            IsActive = true,
            RestrictedProductionPlaces = new List<Guid>() { Guid.NewGuid() }
        };

        var queue2 = new Queue {
            Id = Guid.NewGuid().ToString(),
            Code = 86,
            Name = "Name2",
            TypeId = "Type2",
            IsActive = true,
            RestrictedProductionPlaces = new List<Guid>() { Guid.NewGuid() }
        };

        var queue3 = new Queue {
            Id = Guid.NewGuid().ToString(),
            Code = 125,
            Name = "Name3",
            TypeId = "Type3",
            IsActive = true,
            RestrictedProductionPlaces = new List<Guid>() { Guid.NewGuid() }
        };

        var kitchenOrderItem1 = new KitchenOrderItemInfo {
            Id = Guid.NewGuid(),
            Name = "Dish1",
            CookingPlace = Guid.NewGuid(),
            ProcessingStatus = KitchenOrderItemProcessingStatus.Processing1,
            CanBeBalanced = false
        };

        var kitchenOrderItem2 = new KitchenOrderItemInfo {
            Id = Guid.NewGuid(),
            Name = "Dish2",
            CookingPlace = Guid.NewGuid(),
            ProcessingStatus = KitchenOrderItemProcessingStatus.Processed,
            CanBeBalanced = true
        };

        var kitchenOrderItem3 = new KitchenOrderItemInfo {
            Id = Guid.NewGuid(),
            Name = "Dish3",
            CookingPlace = Guid.NewGuid(),
            ProcessingStatus = KitchenOrderItemProcessingStatus.Processing3,
            CanBeBalanced = true
        };
        // Calling Delete here, and Finish on the third group below, gives the graph state set by
        // method calls rather than initializers, and that state must also survive serialization.
        kitchenOrderItem3.Delete();

        // Each group holds one item and a QueueData built from one queue. The three groups differ
        // in every argument except the final flag.
        var kitchenOrderItemGroup1 = new KitchenOrderItemGroupsByOrderBalanceInfo("qt1", 1, new List<KitchenOrderItemInfo>() { kitchenOrderItem1 }, new QueueData(queue1, 10), true);

        var kitchenOrderItemGroup2 = new KitchenOrderItemGroupsByOrderBalanceInfo("qt2", 2, new List<KitchenOrderItemInfo>() { kitchenOrderItem2 }, new QueueData(queue2, 20), true);

        var kitchenOrderItemGroup3 = new KitchenOrderItemGroupsByOrderBalanceInfo("qt3", 3, new List<KitchenOrderItemInfo>() { kitchenOrderItem3 }, new QueueData(queue3, 30), true);

        kitchenOrderItemGroup3.Finish();

        // The result holds all three groups in order, so the deserialized list must keep the same
        // order and content.
        return new ByOrderBalanceResult(new List<KitchenOrderItemGroupsByOrderBalanceInfo> {
            kitchenOrderItemGroup1,
            kitchenOrderItemGroup2,
            kitchenOrderItemGroup3
        });
    }

}
