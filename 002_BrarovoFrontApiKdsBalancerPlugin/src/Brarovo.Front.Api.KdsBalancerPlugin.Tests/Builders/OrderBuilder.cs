/*
 * Creates a mock IOrder for tests, with an Id that is either given or drawn from AutoFixture.
 * Chained With methods set up payments, sums, status, order type and revision. Each With call
 * replaces any earlier setup of the same property. Build only returns the mock object, so setups
 * made after Build still apply to it.
 */
using System;
using AutoFixture;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using Moq;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Builders
{
    internal sealed class OrderBuilder
    {
        private readonly Mock<IOrder> _orderMock;

        public OrderBuilder() : this(TestHelper.Fixture.Create<Guid>())
        {
        }

        public OrderBuilder(Guid orderId)
        {
            _orderMock = new Mock<IOrder>();
            _orderMock.SetupGet(o => o.Id).Returns(orderId);
        }

        public OrderBuilder WithNoPayments()
        {
            // Uses an empty array rather than null, so code that enumerates Payments sees zero
            // items.
            _orderMock.SetupGet(o=>o.Payments).Returns(Array.Empty<IPaymentItem>());
            return this;
        }
        
        public OrderBuilder WithSum(decimal sum)
        {
            _orderMock.SetupGet(o=>o.ResultSum).Returns(sum);
            return this;
        }

        /// <summary>
        /// Payments is set to a one-element array, so a second call drops the first payment. Status
        /// defaults to the enum's default value and sum to 1.
        /// </summary>
        public OrderBuilder WithPayment(Guid paymentTypeId, PaymentStatus status = default, decimal sum = 1)
        {
            var paymentTypeMock = new Mock<IPaymentType>();
            paymentTypeMock.SetupGet(p => p.Id).Returns(paymentTypeId);
            
            var paymentItemMock = new Mock<IPaymentItem>();
            paymentItemMock.SetupGet(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());
            paymentItemMock.SetupGet(p =>p.Status).Returns(status);
            paymentItemMock.SetupGet(p => p.Sum).Returns(sum);
            paymentItemMock.SetupGet(p => p.Type).Returns(paymentTypeMock.Object);
            
            _orderMock.SetupGet(o => o.Payments).Returns(new[] { paymentItemMock.Object });
            
            return this;
        }

        public OrderBuilder WithStatus(OrderStatus orderStatus)
        {
            _orderMock.SetupGet(o => o.Status).Returns(orderStatus);
            return this;
        }

        /// <summary>
        /// Gives ResultSum the same sum as ProcessedPaymentsSum, so with sum 5 both getters return
        /// 5. A later WithSum call overrides only ResultSum.
        /// </summary>
        public OrderBuilder WithProcessedPayment(decimal sum = 1)
        {
            _orderMock.SetupGet(o=>o.ProcessedPaymentsSum).Returns(sum);
            _orderMock.SetupGet(o=>o.ResultSum).Returns(sum);

            return this;
        }

        public OrderBuilder WithOrderTypeId(Guid orderTypeId)
        {
            var mockType = new Mock<IOrderType>();
            mockType.SetupGet(t => t.Id).Returns(orderTypeId);
            _orderMock.SetupGet(o => o.OrderType).Returns(mockType.Object);
            return this;
        }

        public OrderBuilder WithRevision(int revision)
        {
            _orderMock.SetupGet(o => o.Revision).Returns(revision);
            return this;
        }
        
        public IOrder Build()
        {
            return _orderMock.Object;
        }
    }
}
