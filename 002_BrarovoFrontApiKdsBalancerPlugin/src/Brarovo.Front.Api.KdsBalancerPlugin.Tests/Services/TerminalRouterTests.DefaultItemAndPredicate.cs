/*
 * Test helpers for the TerminalRouterTests partial class that build a kitchen order item with
 * random fixture values and an order predicate with empty filter collections.
 */
using System;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using AutoFixture;
using AutoFixture.AutoMoq;
using FluentAssertions;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services
{
    public sealed partial class TerminalRouterTests
    {
        /// <summary>
        /// Each call draws fresh Guids and a string from the shared fixture, so two items never
        /// share ids; the status is the enum default, and the literal 1 and four false flags are
        /// passed positionally.
        /// </summary>
        private static KitchenOrderItem CreateDefaulOrderItem() =>
            new KitchenOrderItem
            (
                TestHelper.Fixture.Create<Guid>(),
                TestHelper.Fixture.Create<Guid?>(),
                TestHelper.Fixture.Create<string>(),
                TestHelper.Fixture.Create<Guid>(),
                default(KitchenOrderItemProcessingStatus),
                TestHelper.Fixture.Create<Guid>(),
                1,
                false,
                false,
                false, 
                false
            );
        /// <summary>
        /// All four filter collections start empty through collection expressions, and only the
        /// bump status code is set.
        /// </summary>
        private static OrdersPredicate CreateOrderPredicate() =>
            new OrdersPredicate
            {
                ShowOrderTypes = [],
                ShowQueueCodes = [],
                ShowSourceCodes = [],
                ShowStatuses = [],
                BumpToStatusCode = "READY_FOR_COOKING"
            };
    }
}
