using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Orders;

namespace Brarovo.Front.Api.Data.Kitchen
{
  /// <summary>
  /// Составная позиция заказа для прогрузки информации о зале ожидания на КДС
  /// </summary>
  [Serializable]
  [PublicAPI]
  public sealed class KitchenOrderCompoundItemDto : IKitchenOrderCookingItemDto
  {
    /// <summary>
    /// This is the only IKitchenOrderCookingItemDto implementation shown here. The parameterless
    /// constructor leaves every [NotNull] reference null until it is assigned.
    /// </summary>
    public Guid BaseOrderItemId { get; set; }

    [NotNull]
    public IRestaurantSection CookingPlace { get; set; }

    [NotNull]
    public ICookingPlaceType CookingPlaceType { get; set; }

    /// <summary>
    /// Null means no cooking time is given. This is kept apart from TimeSpan.Zero.
    /// </summary>
    public TimeSpan? CookingTime { get; set; }

    public DateTime PrintTime { get; set; }

    public int ServeGroupNumber { get; set; }

    public int OrderRank { get; set; }

    [NotNull]
    public string GuestName { get; set; }

    [CanBeNull]
    public KitchenOrderItemCommentDto Comment { get; set; }

    [CanBeNull]
    public IProductSize ProductSize { get; set; }

    [NotNull]
    public ICompoundItemTemplate CompoundItemTemplate { get; set; }

    /// <summary>
    /// These apply to the whole compound item. Per-component modifiers live in
    /// PrimaryComponent.Modifiers and SecondaryComponent.Modifiers.
    /// </summary>
    [NotNull]
    public IReadOnlyCollection<KitchenOrderModifierItemDto>  CommonModifiers  { get; set; }

    [NotNull]
    public KitchenOrderCompoundItemComponentDto PrimaryComponent { get; set; }

    /// <summary>
    /// Null means the item has only a primary component.
    /// </summary>
    [CanBeNull]
    public KitchenOrderCompoundItemComponentDto SecondaryComponent { get; set; }

    public KitchenOrderCompoundItemDto()
    {
    }

    /// <summary>
    /// Составная позиция заказа для прогрузки информации о зале ожидания на КДС
    /// </summary>
    /// <param name="baseOrderItemId">Идентификатор позиции заказа. Используется только прагином</param>
    /// <param name="cookingPlace">Цех приготовления позиции</param>
    /// <param name="cookingPlaceType">Способ приготовления позиции</param>
    /// <param name="cookingTime">Время приготовления позиции</param>
    /// <param name="printTime">Время печати на КДС</param>
    /// <param name="serveGroupNumber">Номер блюда</param>
    /// <param name="orderRank">Позиция блюда в КДС</param>
    /// <param name="guestName">Гость, заказавший блюдо</param>
    /// <param name="comment">Комментарий к позиции</param>
    /// <param name="productSize">Размер порции товара</param>
    /// <param name="compoundItemTemplate">Шаблон компонентов составного предложения</param>
    /// <param name="commonModifiers">Общие модификаторы, которые применяются ко всей составной позиции</param>
    /// <param name="primaryComponent">Первичный компонент составной позиции</param>
    /// <param name="secondaryComponent">Вторичный компонент составной позиции</param>
    public KitchenOrderCompoundItemDto(Guid baseOrderItemId, [NotNull] IRestaurantSection cookingPlace, [NotNull] ICookingPlaceType cookingPlaceType,
                                       TimeSpan? cookingTime, DateTime printTime, int serveGroupNumber, int orderRank, [NotNull] string guestName, [CanBeNull] KitchenOrderItemCommentDto comment,
                                       [CanBeNull] IProductSize productSize, [NotNull] ICompoundItemTemplate compoundItemTemplate,
                                       [NotNull] IReadOnlyCollection<KitchenOrderModifierItemDto> commonModifiers,
                                       [NotNull] KitchenOrderCompoundItemComponentDto primaryComponent, [CanBeNull] KitchenOrderCompoundItemComponentDto secondaryComponent)
    {
      // guestName, commonModifiers and primaryComponent are checked in that order. The first null
      // one throws ArgumentNullException and nothing is assigned. An unnamed guest needs a string,
      // not null, and an item without common modifiers needs an empty collection.
      if (guestName == null)
        throw new ArgumentNullException(nameof(guestName));
      if (commonModifiers == null)
        throw new ArgumentNullException(nameof(commonModifiers));
      if (primaryComponent == null)
        throw new ArgumentNullException(nameof(primaryComponent));
      BaseOrderItemId = baseOrderItemId;
      CookingPlace = cookingPlace;
      CookingPlaceType = cookingPlaceType;
      CookingTime = cookingTime;
      PrintTime = printTime;
      ServeGroupNumber = serveGroupNumber;
      OrderRank = orderRank;
      GuestName = guestName;
      Comment = comment;
      ProductSize = productSize;
      CompoundItemTemplate = compoundItemTemplate;
      CommonModifiers = commonModifiers;
      // PrimaryComponent and SecondaryComponent are stored as given. Components are not copied, so
      // later changes to a component object show through this item.
      PrimaryComponent = primaryComponent;
      SecondaryComponent = secondaryComponent;
    }
  }
}
