using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api.Data.Kitchen
{
  /// <summary>
  /// Информация о заказе для прогрузки информации о зале ожидания на КДС
  /// </summary>
  [Serializable]
  [PublicAPI]
  public sealed class KitchenOrderDto
  {
    /// <summary>
    /// The order header for the waiting-hall load. The parameterless constructor leaves Table and
    /// Items null until they are set.
    /// </summary>
    public Guid BaseOrderId { get; set; }

    public int Number { get; set; }

    [CanBeNull]
    public IOrderType OrderType { get; set; }

    [NotNull]
    public ITable Table { get; set; }

    [CanBeNull]
    public IUser Waiter { get; set; }

    public DateTime OrderOpenTime { get; set; }

    /// <summary>
    /// InitialGuestsCount and ActualGuestsCount are stored independently. No relation between them
    /// is enforced.
    /// </summary>
    public int InitialGuestsCount { get; set; }

    public int ActualGuestsCount { get; set; }

    public int CookingPriority { get; set; }

    /// <summary>
    /// This flag is stored separately from CookingPriority. Setting one does not change the other.
    /// </summary>
    public bool IsTopCookingPriority { get; set; }

    [CanBeNull]
    public string ExternalNumber { get; set; }

    [CanBeNull]
    public string TabName { get; set; }

    [CanBeNull]
    public string OriginName { get; set; }

    /// <summary>
    /// A mixed collection of IKitchenOrderCookingItemDto values. Consumers need type checks to tell
    /// compound items from other kinds.
    /// </summary>
    [NotNull]
    public IReadOnlyCollection<IKitchenOrderCookingItemDto> Items { get; set; }

    public KitchenOrderDto()
    {
    }
    
    /// <summary>
    /// Информация о заказе для прогрузки информации о зале ожидания на КДС
    /// </summary>
    /// <param name="baseOrderId">Идентификатор заказа на КДС. Используется только плагином</param>
    /// <param name="number">Номер чека</param>
    /// <param name="orderType">Тип заказа</param>
    /// <param name="table">Стол</param>
    /// <param name="waiter">Официант</param>
    /// <param name="orderOpenTime">Время открытия заказа</param>
    /// <param name="initialGuestsCount">Первоначальное значение количества гостей в заказе</param>
    /// <param name="actualGuestsCount">Фактическое значение количества гостей в заказе</param>
    /// <param name="cookingPriority">Приоритет заказа</param>
    /// <param name="isTopCookingPriority">Флаг, отображает ли заказ в топе списка (перед блюдами с обычным приоритетом)</param>
    /// <param name="externalNumber">Внешний номер заказа</param>
    /// <param name="tabName">Название счета</param>
    /// <param name="originName">Имя заказа из интеграционного плагина</param>
    /// <param name="items">Блюда и компоновки из заказа</param>
    public KitchenOrderDto(Guid baseOrderId, int number, [CanBeNull] IOrderType orderType, [NotNull] ITable table, [CanBeNull] IUser waiter,
                           DateTime orderOpenTime, int initialGuestsCount, int actualGuestsCount, int cookingPriority, bool isTopCookingPriority, 
                           [CanBeNull] string externalNumber, [CanBeNull] string tabName, [CanBeNull] string originName,
                           [NotNull] IReadOnlyCollection<IKitchenOrderCookingItemDto> items)
    {
      // Only a null items argument throws. An empty collection is accepted and means an order with
      // no dishes.
      if (items == null)
        throw new ArgumentNullException(nameof(items));
      BaseOrderId = baseOrderId;
      Number = number;
      OrderType = orderType;
      Table = table;
      Waiter = waiter;
      OrderOpenTime = orderOpenTime;
      InitialGuestsCount = initialGuestsCount;
      ActualGuestsCount = actualGuestsCount;
      CookingPriority = cookingPriority;
      IsTopCookingPriority = isTopCookingPriority;
      ExternalNumber = externalNumber;
      TabName = tabName;
      OriginName = originName;
      Items = items;
    }
  }
}
