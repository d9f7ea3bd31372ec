using System;

using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Orders;

namespace Brarovo.Front.Api.Data.Kitchen
{
    /// <summary>
    /// Элемент, включенный в кухонный заказ. Блюдо или модификатор
    /// </summary>
    [Serializable]
    [PublicAPI]
    public sealed class KitchenOrderModifierItemDto
    {
        /// <summary>
        /// DTO инстанцируется общим кодом cerebro-серверов Front.Api и Front.Office, самостоятельное создание не нужно.
        /// </summary>
        public KitchenOrderModifierItemDto() { }

        /// <summary>
        /// DTO инстанцируется общим кодом cerebro-серверов Front.Api и Front.Office, самостоятельное создание не нужно.
        /// </summary>
        public KitchenOrderModifierItemDto(
            Guid baseOrderItemId,
            
            [NotNull]
            IRestaurantSection cookingPlace,
            
            [NotNull]
            ICookingPlaceType cookingPlaceType,
            
            TimeSpan? cookingTime,
            bool isSeparate,
            
            [NotNull]
            Tuple<int, int> orderRank,
            bool amountIndependentOfParentAmount,
            bool isHidden,
            
            [NotNull]
            IProduct product,
            Guid itemSaleEventId,
            Guid itemCookingEventId,
            decimal amount)
        {
            // Only orderRank is checked here. The other NotNull arguments are stored as passed,
            // and the public setters and parameterless constructor accept any value.
            if (orderRank == null)
                throw new ArgumentNullException("orderRank");
            
            BaseOrderItemId = baseOrderItemId;
            CookingPlace = cookingPlace;
            CookingPlaceType = cookingPlaceType;
            CookingTime = cookingTime;
            IsSeparate = isSeparate;
            // Item1 is the section rank and Item2 the cooking place rank. Tuple comparison orders
            // by Item1 first, then Item2.
            OrderRank = orderRank;
            // When true, Amount is taken as given and not scaled by the parent dish amount.
            AmountIndependentOfParentAmount = amountIndependentOfParentAmount;
            IsHidden = isHidden;
            Product = product;
            // Either event id may be Guid.Empty when the matching event is unknown.
            ItemSaleEventId = itemSaleEventId;
            ItemCookingEventId = itemCookingEventId;
            // Amount is stored without sign or range checks.
            Amount = amount;
        }
        
        /// <summary>
        /// Заказанный элемент, относительно которого выполняется действие
        /// </summary>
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

        /// <summary>
        /// Время приготовления
        /// </summary>
        public TimeSpan? CookingTime { get; set; }

        /// <summary>
        /// Готовить отдельно
        /// </summary>
        public bool IsSeparate { get; set; }

        /// <summary>
        /// Используемый при сортировке список рангов: Раздел, Точка приготовления
        /// </summary>
        [NotNull]
        public Tuple<int, int> OrderRank { get; set; }

        /// <summary>
        /// Не зависит от количества заказанного товара
        /// </summary>
        public bool AmountIndependentOfParentAmount { get; set; }

        /// <summary>
        /// Во время печати кухонных чеков подгрупп не должна быть отображена вместе с этим элементом
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// Заказанное блюдо / модификатор
        /// </summary>
        [NotNull]
        public IProduct Product { get; set; }

        /// <summary>
        /// Уникальный идентификатор события продажи; может быть равен <c>Guid.Empty</c>, если соответствующее событие неизвестно
        /// </summary>
        public Guid ItemSaleEventId { get; set; }

        /// <summary>
        /// Уникальный идентификатор события кухни; может быть равен <c>Guid.Empty</c>, если соответствующее событие неизвестно
        /// </summary>
        public Guid ItemCookingEventId { get; set; }

        /// <summary>
        /// Количество заказанного модификатора
        /// </summary>
        public decimal Amount { get; set; }
    }
}
