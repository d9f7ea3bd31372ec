/*
 * Builds Moq and AutoFixture test data for the balancer's integration tests: a base order, kitchen
 * orders linked to it, and their product items and modifiers. Order1 creates the order, and
 * KitchenOrder1 or KitchenOrder2 copy its Id, Number and OrderType before calling
 * CreateKitchenOrderItem, which attaches each item to the kitchen order. AddModifier and
 * AddZeroModifier then attach modifiers to a given item. Two tag groups, created once in the
 * static constructor, mark products: items built with smartGrill carry a tag in PsgTag, and
 * modifiers built with isSmartGrillEnabled carry a tag in SgTag. Any value not passed in is
 * generated by TestHelper.Fixture rather than fixed.
 */
using AutoFixture;
using Moq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Mocks;
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers
{
    /// <summary>
    /// Генератор тестовых данных для интеграционных тестов.
    /// </summary>
    internal static class IntegrationDataGenerator
    {
        /// <summary>
        /// Shared by every tag built here, so tests can match a product tag's Group against this
        /// instance or its Id.
        /// </summary>
        public static IProductTagGroup SgTag { get; }
        public static IProductTagGroup PsgTag { get; }

        /// <summary>
        /// Runs once before the class is first used, so SgTag and PsgTag keep one generated Id and
        /// one Name for every test in the process.
        /// </summary>
        static IntegrationDataGenerator()
        {
            var sgTagMock = new Mock<IProductTagGroup>();
            sgTagMock.Setup(g => g.Id).Returns(TestHelper.Fixture.Create<Guid>());
            sgTagMock.Setup(g => g.Name).Returns("SmartGrill");
            SgTag = sgTagMock.Object;

            var psgTagMock = new Mock<IProductTagGroup>();
            psgTagMock.Setup(g => g.Id).Returns(TestHelper.Fixture.Create<Guid>());
            psgTagMock.Setup(g => g.Name).Returns("PrintGrillSlip");
            PsgTag = psgTagMock.Object;
        }

        /// <summary>
        /// Создает тестовый заказ (Заказ 1 исходя из текущей матрицы тестов для расчета в БД диапазонов).
        /// </summary>
        public static OrderMock Order1(OrderStatus? status = null,
            string originName = null,
            bool isPaid = false,
            Guid? paymentTypeId = null,
            Guid? orderTypeId = null)
        {
            // Without a payment type the order has no payment items. With one, it has a single
            // item with that Id and Sum 1, the same as the ResultSum of 1 set below.
            IReadOnlyList<IPaymentItem> paymentItems;
            if (paymentTypeId == null)
            {
                paymentItems = Array.Empty<IPaymentItem>();
            }
            else
            {
                var paymentItemMock = new Mock<IPaymentItem>();
                paymentItemMock.Setup(p => p.Id).Returns(paymentTypeId.Value);
                paymentItemMock.Setup(p => p.Sum).Returns(1);
                paymentItems = new[] { paymentItemMock.Object };
            }

            // The Id is the given one or a fresh Guid; KitchenOrder1 and KitchenOrder2 reuse this
            // same object, so a kitchen order's OrderType Id equals its base order's.
            var orderTypeMock = new Mock<IOrderType>();
            orderTypeMock.Setup(t => t.Id).Returns(orderTypeId ?? TestHelper.Fixture.Create<Guid>());

            // A null status becomes the enum's default value, not a generated one.
            // ProcessedPaymentsSum reaches ResultSum (1) only when isPaid is true; isPaid false
            // gives 0 paid of 1.
            return new OrderMock
            {
                Id = TestHelper.Fixture.Create<Guid>(),
                Status = status.GetValueOrDefault(),
                ProcessedPaymentsSum = isPaid ? 1 : 0,
                ResultSum = 1,
                OriginName = originName ?? TestHelper.Fixture.Create<string>(),
                Number = TestHelper.Fixture.Create<int>(),
                Version = TestHelper.Fixture.Create<int>(),
                Revision = TestHelper.Fixture.Create<int>(),
                Payments = paymentItems,
                OrderType = orderTypeMock.Object,
            };
        }

        /// <summary>
        ///     Создает тестовый заказ на производство без модификаторов комнат назначения
        /// </summary>
        public static KitchenOrderMock KitchenOrder1(
            OrderMock order,
            KitchenOrderProcessingStatus? status = null,
            string originName = null)
        {
            // BaseOrderId, Number and OrderType come from the base order, while a missing
            // ProcessingStatus becomes a generated enum value.
            var kitchenOrder = new KitchenOrderMock
            {
                Id = TestHelper.Fixture.Create<Guid>(),
                BaseOrderId = order.Id,
                ProcessingStatus = status ?? TestHelper.Fixture.Create<KitchenOrderProcessingStatus>(),
                OriginName = originName ?? TestHelper.Fixture.Create<string>(),
                Number = order.Number,
                Revision = TestHelper.Fixture.Create<int>(),
                OrderType = order.OrderType
            };

            // Four items over three fixed cooking place ids: the first two share one id, and the
            // third and fourth each have their own, so grouping by Kitchen.Id gives counts 2, 1
            // and 1. No item is tagged and none has modifiers.
            CreateKitchenOrderItem(kitchenOrder, cookingPlaceId: Guid.Parse("7db9639e-2904-4564-bd4b-f2c505ff407b"));
            CreateKitchenOrderItem(kitchenOrder, cookingPlaceId: Guid.Parse("7db9639e-2904-4564-bd4b-f2c505ff407b"));
            CreateKitchenOrderItem(kitchenOrder, cookingPlaceId: Guid.Parse("7d51ec7d-cd3a-4d99-811b-ae8f24e80c72"));
            CreateKitchenOrderItem(kitchenOrder, cookingPlaceId: Guid.Parse("b0361ea9-79e5-4bcc-9f34-693e389383a1"));

            return kitchenOrder;
        }

        /// <summary>
        ///     Создает тестовый заказ на производство с модификаторами комнат назначения
        /// </summary>
        public static KitchenOrderMock KitchenOrder2(
            OrderMock order,
            KitchenOrderProcessingStatus? status = null,
            string originName = null)
        {
            var kitchenOrder = new KitchenOrderMock
            {
                Id = TestHelper.Fixture.Create<Guid>(),
                BaseOrderId = order.Id,
                ProcessingStatus = status ?? TestHelper.Fixture.Create<KitchenOrderProcessingStatus>(),
                OriginName = originName ?? TestHelper.Fixture.Create<string>(),
                Number = order.Number,
                Revision = TestHelper.Fixture.Create<int>(),
                OrderType = order.OrderType
            };

            // Uses the same four items and cooking places as KitchenOrder1, but the first and
            // third items get a PsgTag product tag and one SgTag-tagged modifier each, while the
            // second and fourth stay plain.
            var item1 = CreateKitchenOrderItem(kitchenOrder, cookingPlaceId: Guid.Parse("7db9639e-2904-4564-bd4b-f2c505ff407b"), smartGrill: true);
            AddModifier(item1, isSmartGrillEnabled: true);
            CreateKitchenOrderItem(kitchenOrder, cookingPlaceId: Guid.Parse("7db9639e-2904-4564-bd4b-f2c505ff407b"));
            var item2 = CreateKitchenOrderItem(kitchenOrder, cookingPlaceId: Guid.Parse("7d51ec7d-cd3a-4d99-811b-ae8f24e80c72"), smartGrill: true);
            AddModifier(item2, isSmartGrillEnabled: true);
            CreateKitchenOrderItem(kitchenOrder, cookingPlaceId: Guid.Parse("b0361ea9-79e5-4bcc-9f34-693e389383a1"));

            return kitchenOrder;
        }

        /// <summary>
        /// Builds one product item and adds it to kitchenOrder before returning it, so callers must
        /// not add it again. Amount defaults to 1, status to the enum default, and Kitchen is a new
        /// RestaurantSectionMock with the given or a generated id.
        /// </summary>
        public static KitchenOrderProductItemMock CreateKitchenOrderItem(
            KitchenOrderMock kitchenOrder,
            Guid? cookingPlaceId = null,
            KitchenOrderItemProcessingStatus? status = null,
            int? amount = null,
            bool smartGrill = false)
        {
            var productMock = new Mock<IProduct>();
            productMock.Setup(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());
            productMock.Setup(p => p.Name).Returns(TestHelper.Fixture.Create<string>());

            // Without smartGrill, ProductTags gets no setup and is left to Moq's default value.
            if (smartGrill)
            {
                var tagMock = new Mock<IProductTag>();
                tagMock.Setup(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());
                tagMock.Setup(p => p.Value).Returns("Yes");
                tagMock.Setup(p => p.Group).Returns(PsgTag);

                productMock.Setup(p => p.ProductTags).Returns(new[] { tagMock.Object });
            }

            // BaseOrderItemId takes the kitchen order's BaseOrderId, which is the base order's Id,
            // not an id of its own.
            var item = new KitchenOrderProductItemMock
            {
                Id = TestHelper.Fixture.Create<Guid>(),
                BaseOrderItemId = kitchenOrder.BaseOrderId,
                Kitchen = new RestaurantSectionMock
                {
                    Id = cookingPlaceId ?? TestHelper.Fixture.Create<Guid>(),
                },
                ProcessingStatus = status.GetValueOrDefault(),
                Amount = amount ?? 1,
                Product = productMock.Object,
            };

            kitchenOrder.AddItem(item);

            return item;
        }

        /// <summary>
        /// Adds one modifier that shares the parent item's ProcessingStatus and Kitchen object,
        /// with IsSeparate always true. Amount defaults to 1 and deleted to false. With
        /// isSmartGrillEnabled, the default, its product gets an "Enabled" tag in SgTag.
        /// </summary>
        public static void AddModifier(
            KitchenOrderProductItemMock item,
            decimal amount = 1,
            bool amountIndependentOfParentAmount = true,
            bool deleted = false,
            bool isSmartGrillEnabled = true)
        {
            var productMock = new Mock<IProduct>();
            productMock.Setup(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());
            productMock.Setup(p => p.Name).Returns(TestHelper.Fixture.Create<string>());

            // Without the flag the modifier's product has no ProductTags setup.
            if (isSmartGrillEnabled)
            {
                var tagMock = new Mock<IProductTag>();
                tagMock.Setup(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());
                tagMock.Setup(p => p.Value).Returns("Enabled");
                tagMock.Setup(p => p.Group).Returns(SgTag);

                productMock.Setup(p => p.ProductTags).Returns(new[] { tagMock.Object });
            }

            var modifier = new KitchenOrderModifierItemMock
            {
                Id = TestHelper.Fixture.Create<Guid>(),
                ProcessingStatus = item.ProcessingStatus,
                Amount = amount,
                AmountIndependentOfParentAmount = amountIndependentOfParentAmount,
                Kitchen = item.Kitchen,
                Deleted = deleted,
                IsSeparate = true,
                Product = productMock.Object
            };

            item.AddModifier(modifier);
        }

        /// <summary>
        /// Like AddModifier, but builds an IKitchenOrderZeroAmountModifierData mock. Only
        /// AmountIndependentOfParentAmount and Product are set up; every other member is left to
        /// Moq's defaults.
        /// </summary>
        public static void AddZeroModifier(
            KitchenOrderProductItemMock item,
            bool amountIndependentOfParentAmount = true,
            bool isSmartGrillEnabled = true)
        {
            var productMock = new Mock<IProduct>();
            productMock.Setup(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());
            productMock.Setup(p => p.Name).Returns(TestHelper.Fixture.Create<string>());

            if (isSmartGrillEnabled)
            {
                var tagMock = new Mock<IProductTag>();
                tagMock.Setup(p => p.Id).Returns(TestHelper.Fixture.Create<Guid>());
                tagMock.Setup(p => p.Value).Returns("Enabled");
                tagMock.Setup(p => p.Group).Returns(SgTag);

                productMock.Setup(p => p.ProductTags).Returns(new[] { tagMock.Object });
            }

            var modifier = new Mock<IKitchenOrderZeroAmountModifierData>();
            modifier.Setup(m => m.AmountIndependentOfParentAmount).Returns(amountIndependentOfParentAmount);
            modifier.Setup(m => m.Product).Returns(productMock.Object);

            item.AddModifier(modifier.Object);
        }
    }
}
