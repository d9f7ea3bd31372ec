/*
 * Builds a mock IKitchenOrderProductItem with a random Id, and uses the constructor's Guid as its
 * BaseOrderItemId. The With methods only record the status and kitchen; Build applies them. Build
 * also creates one modifier mock that mirrors the item's status and kitchen, so tests see the item
 * and its modifier on the same cooking place in the same state.
 */
using System;
using AutoFixture;
using FluentAssertions;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Microsoft.Extensions.DependencyInjection;
using Moq;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Organization.Sections;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Builders
{
    internal sealed class KitchenOrderCookingItemBuilder
    {
        private readonly Mock<IKitchenOrderProductItem> _itemMock;
        
        /// <summary>
        /// Both stay null until the matching With call, and Build skips the setup for any value
        /// still null, leaving the mock's default for that property.
        /// </summary>
        private KitchenOrderItemProcessingStatus? _processingStatus;
        private Guid? _kitchenId;

        public KitchenOrderCookingItemBuilder(Guid baseOrderId)
        {
            _itemMock = new Mock<IKitchenOrderProductItem>();
            
            _itemMock.SetupGet(i=>i.Id).Returns(TestHelper.Fixture.Create<Guid>());
            _itemMock.SetupGet(i=>i.BaseOrderItemId).Returns(baseOrderId);
        }

        public KitchenOrderCookingItemBuilder WithStatus(KitchenOrderItemProcessingStatus processingStatus)
        {
            _processingStatus = processingStatus;
            return this;
        }
        
        public KitchenOrderCookingItemBuilder WithCookingPlace(Guid kitchenId)
        {
            _kitchenId = kitchenId;
            return this;
        }
        
        public IKitchenOrderCookingItem Build()
        {
            // Each Build call makes a new modifier and replaces Modifiers, while the item mock
            // itself is reused, so repeated builds return the same item object.
            var modifierMock = new Mock<IKitchenOrderModifierItem>();
            modifierMock.SetupGet(m=>m.Id).Returns(TestHelper.Fixture.Create<Guid>());
            if (_processingStatus is not null)
            {
                _itemMock.SetupGet(i=>i.ProcessingStatus).Returns(_processingStatus.Value);
                modifierMock.SetupGet(m=>m.ProcessingStatus).Returns(_processingStatus.Value);
            }

            if (_kitchenId is not null)
            {
                var mockCookingPlace = new Mock<IRestaurantSection>();
                mockCookingPlace.SetupGet(k => k.Id).Returns(_kitchenId.Value);
                
                _itemMock.SetupGet(i => i.Kitchen).Returns(mockCookingPlace.Object);
                modifierMock.SetupGet(i=>i.Kitchen).Returns(mockCookingPlace.Object);
            }
            
            _itemMock.SetupGet(i => i.Modifiers).Returns(new[] { modifierMock.Object });

            return _itemMock.Object;
        }
    }
}
