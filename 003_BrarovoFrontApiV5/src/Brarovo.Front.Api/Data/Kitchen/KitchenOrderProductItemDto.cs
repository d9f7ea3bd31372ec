using System;
using System.Collections.Generic;

using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Orders;

namespace Brarovo.Front.Api.Data.Kitchen
{
    /// <summary>
    /// Элемент, включенный в кухонный заказ. Блюдо
    /// </summary>
    [Serializable]
    [PublicAPI]
    public sealed class KitchenOrderProductItemDto : IKitchenOrderCookingItemDto
    {
        /// <summary>
        /// DTO инстанцируется общим кодом cerebro-серверов Front.Api и Front.Office, самостоятельное создание не нужно.
        /// </summary>
        public KitchenOrderProductItemDto() { }

        /// <summary>
        /// DTO инстанцируется общим кодом cerebro-серверов Front.Api и Front.Office, самостоятельное создание не нужно.
        /// </summary>
        public KitchenOrderProductItemDto(
            Guid baseOrderItemId,

            [NotNull]
            IRestaurantSection cookingPlace,
            
            [NotNull]
            ICookingPlaceType cookingPlaceType,
            
            TimeSpan? cookingTime,
            DateTime printTime,
            int serveGroupNumber,
            int orderRank,
            
            [NotNull]
            string guestName,

            [CanBeNull]
            KitchenOrderItemCommentDto comment,
            
            [CanBeNull]
            IProductSize productSize,
            
            [NotNull]
            IProduct product,
            
            Guid itemSaleEventId,
            Guid itemCookingEventId,
            decimal amount,

            [NotNull]
            IReadOnlyCollection<KitchenOrderModifierItemDto> modifiers)
        {
            // Only guestName and modifiers are checked. An empty name and an empty modifier
            // collection are both accepted.
            if (guestName == null)
                throw new ArgumentNullException("guestName");
            if (modifiers == null)
                throw new ArgumentNullException("modifiers");
            
            BaseOrderItemId = baseOrderItemId;
            CookingPlace = cookingPlace;
            CookingPlaceType = cookingPlaceType;
            CookingTime = cookingTime;
            // PrintTime is stored as given, with no conversion of its DateTimeKind.
            PrintTime = printTime;
            ServeGroupNumber = serveGroupNumber;
            OrderRank = orderRank;
            GuestName = guestName;

            // Comment and size may both be null, for instance for a dish that has no size.
            Comment = comment;
            ProductSize = productSize;
            Product = product;
            ItemSaleEventId = itemSaleEventId;
            ItemCookingEventId = itemCookingEventId;
            Amount = amount;

            // The collection is stored as passed, not copied.
            Modifiers = modifiers;
        }

        /// <inheritdoc cref="IKitchenOrderCookingItemDto.BaseOrderItemId"/>
        public Guid BaseOrderItemId { get; set; }

        /// <summary>
        /// Секция, точка приготовления заказанного элемента
        /// </summary>
        [NotNull]
        public IRestaurantSection CookingPlace { get; set; }

        /// <summary>
        /// Способ приготовления заказанного элемента
        /// </summary>
        [NotNull]
        public ICookingPlaceType CookingPlaceType { get; set; }

        /// <inheritdoc cref="IKitchenOrderCookingItemDto.CookingTime"/>
        public TimeSpan? CookingTime { get; set; }

        /// <summary>
        /// Время печати
        /// </summary>
        public DateTime PrintTime { get; set; }

        /// <summary>
        /// Номер группы блюд, разносимых по очереди
        /// </summary>
        public int ServeGroupNumber { get; set; }

        /// <summary>
        /// Ранг для сортировки
        /// </summary>
        public int OrderRank { get; set; }

        /// <summary>
        /// Имя гостя, для которого заказано блюдо
        /// </summary>
        [NotNull]
        public string GuestName { get; set; }

        /// <summary>
        /// Коментарий к заказанному блюду
        /// </summary>
        [CanBeNull]
        public KitchenOrderItemCommentDto Comment { get; set; }

        /// <inheritdoc cref="IKitchenOrderCookingItemDto.ProductSize"/>
        [CanBeNull]
        public IProductSize ProductSize { get; set; }

        /// <inheritdoc cref="IKitchenOrderCookingItemDto.Product"/>
        [NotNull]
        public IProduct Product { get; set; }

        /// <inheritdoc cref="IKitchenOrderCookingItemDto.ItemSaleEventId"/>
        public Guid ItemSaleEventId { get; set; }

        /// <inheritdoc cref="IKitchenOrderCookingItemDto.ItemCookingEventId"/>
        public Guid ItemCookingEventId { get; set; }

        /// <summary>
        /// Заказанное количество блюда
        /// </summary>
        public decimal Amount { get; set; }
        
        /// <summary>
        /// This is settable after construction, and the constructor's null check does not cover the
        /// setter.
        /// </summary>
        [NotNull]
        public IReadOnlyCollection<KitchenOrderModifierItemDto> Modifiers { get; set; }
    }
}
