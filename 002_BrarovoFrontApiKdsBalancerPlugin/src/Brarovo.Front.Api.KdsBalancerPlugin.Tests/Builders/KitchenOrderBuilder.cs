/*
 * Builds a Moq mock of IKitchenOrder for tests. The constructors fix Id and BaseOrderId. Each With
 * method either adds a property setup or fills a local item list or external-data dictionary, and
 * returns the builder so calls can be chained. Build attaches those collections and hands out the
 * mock object. Moq keeps the latest setup of a property, so repeating a With call, or calling a
 * BaseOrderId override after construction, replaces the earlier value. Build should be called last
 * so that Items and ExternalData are wired.
 */
using System;
using System.Collections.Generic;
using AutoFixture;
using FluentAssertions;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Moq;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Organization;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Builders
{
    internal sealed class KitchenOrderBuilder
    {
        private readonly Mock<IKitchenOrder> _orderMock;

        private readonly List<IKitchenOrderCookingItem> _items;

        private readonly Dictionary<string,ExternalDataItem> _externalData;

        /// <summary>
        /// Draws a fresh kitchen order Id from the shared AutoFixture instance, so the caller
        /// chooses only the base order link.
        /// </summary>
        public KitchenOrderBuilder(Guid baseOrderId):this(TestHelper.Fixture.Create<Guid>(),baseOrderId)
        {
            
        }
        
        public KitchenOrderBuilder(Guid kitchenOrderId, Guid baseOrderId)
        {
            _orderMock = new Mock<IKitchenOrder>();
            _orderMock.SetupGet(o=>o.Id).Returns(kitchenOrderId);
            _orderMock.SetupGet(o=>o.BaseOrderId).Returns(baseOrderId);
            _items = new List<IKitchenOrderCookingItem>();
            _externalData = new Dictionary<string, ExternalDataItem>();
        }

       
        public KitchenOrderBuilder WithEmptyBaseOrderId()
        {
            _orderMock.SetupGet(o=>o.BaseOrderId).Returns(Guid.Empty);
            return this;
        } 
        
        public KitchenOrderBuilder WithNullBaseOrderId()
        {
            // Null is cast to Func<Guid> because Guid is a value type and a bare null cannot pass
            // as the value, so the cast picks the delegate overload of Returns.
            _orderMock.SetupGet(o => o.BaseOrderId).Returns((Func<Guid>)null!);
            return this;
        }
    
        public KitchenOrderBuilder WithItems(IEnumerable<IKitchenOrderCookingItem> items)
        {
            _items.AddRange(items);
            return this;
        }

        public KitchenOrderBuilder WithItem(IKitchenOrderCookingItem item)
        {
            _items.Add(item);
            return this;
        }

        public KitchenOrderBuilder WithSource(string sourceName)
        {
            _orderMock.SetupGet(o=>o.OriginName).Returns(sourceName);
            return this;
        }
        
        public KitchenOrderBuilder WithStatus(KitchenOrderProcessingStatus processingStatus)
        {
            _orderMock.SetupGet(o=>o.ProcessingStatus).Returns(processingStatus);
            return this;
        }

        public KitchenOrderBuilder WithExternalDataItem(string key, ExternalDataItem value)
        { 
            // Dictionary.Add throws ArgumentException if the key was already added, so each key
            // can be given only once per builder; the string overload below has the same rule.
            _externalData.Add(key,value);
            return this;
        }
        
        public KitchenOrderBuilder WithExternalDataItem(string key, string value, bool isPublic = true)
        { 
            _externalData.Add(key,new ExternalDataItem(value,isPublic));
            return this;
        }

        public KitchenOrderBuilder WithOrderTypeId(Guid orderTypeId)
        {
            var mockType = new Mock<IOrderType>();
            mockType.SetupGet(t => t.Id).Returns(orderTypeId);
            _orderMock.SetupGet(o => o.OrderType).Returns(mockType.Object);
            return this;
        }

        public KitchenOrderBuilder WithRevision(int revision)
        {
            _orderMock.SetupGet(o => o.Revision).Returns(revision);
            return this;
        }
        
        public IKitchenOrder Build(bool nullExternalData = false)
        {
            // The list itself is returned rather than a copy, so items added through WithItem or
            // WithItems after Build still show up in Items.
            _orderMock.SetupGet(o => o.Items).Returns(_items);
            // When nullExternalData is true, ExternalData gets no setup and the mock returns its
            // default for that property.
            if (!nullExternalData)
            {
                _orderMock.SetupGet(o => o.ExternalData).Returns(_externalData!);
            }
            
            return _orderMock.Object;
        }
    }
}
