using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Assortment;

namespace Brarovo.Front.Api.Data.Kitchen
{
  /// <summary>
  /// Компонент составной позиции для прогрузки информации о зале ожидания на КДС
  /// </summary>
  [Serializable]
  [PublicAPI]
  public sealed class KitchenOrderCompoundItemComponentDto
  {
    /// <summary>
    /// Two constructors exist. The parameterless one runs no checks, so properties marked [NotNull]
    /// stay null until the caller sets them.
    /// </summary>
    public Guid BaseCompoundItemComponentId { get; set; }

    [NotNull]
    public IProduct Product { get; set; }

    public Guid ItemSaleEventId { get; set; }

    /// <summary>
    /// The constructor does not take this value. It is only ever filled through the setter.
    /// </summary>
    public Guid ItemCookingEventId { get; set; }

    public decimal Amount { get; set; }

    /// <summary>
    /// Holds the modifiers of this component only. Modifiers that apply to the whole compound item
    /// sit in the parent's CommonModifiers.
    /// </summary>
    [NotNull]
    public IReadOnlyCollection<KitchenOrderModifierItemDto> Modifiers { get; set; }

    public KitchenOrderCompoundItemComponentDto()
    {
    }

    /// <summary>
    /// Компонент составной позиции для прогрузки информации о зале ожидания на КДС
    /// </summary>
    /// <param name="baseCompoundItemComponentId">Идентификатор компонента составной позиции. Используется только прагином</param>
    /// <param name="product">Товар компонента</param>
    /// <param name="itemSaleEventId">Идентификатор продажи товара. Используется только прагином</param>
    /// <param name="amount">Количество единиц товара компонента</param>
    /// <param name="modifiers">Модификаторы компонента</param>
    public KitchenOrderCompoundItemComponentDto(Guid baseCompoundItemComponentId, [NotNull] IProduct product, Guid itemSaleEventId,
                                                decimal amount, [NotNull] IReadOnlyCollection<KitchenOrderModifierItemDto> modifiers)
    {
      // A null modifiers argument throws before any property is assigned. A component without
      // modifiers needs an empty collection instead.
      if (modifiers == null)
        throw new ArgumentNullException(nameof(modifiers));
      BaseCompoundItemComponentId = baseCompoundItemComponentId;
      Product = product;
      ItemSaleEventId = itemSaleEventId;
      Amount = amount;
      Modifiers = modifiers;
    }
  }
}
