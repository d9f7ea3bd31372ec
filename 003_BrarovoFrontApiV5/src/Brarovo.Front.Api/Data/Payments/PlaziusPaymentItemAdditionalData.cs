using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Payments
{
  /// <summary>
  /// Дополнительные данные (кроме типа оплаты) для плазиус оплаты
  /// </summary>
  [Serializable]
  [PublicAPI]
  public sealed class PlaziusPaymentItemAdditionalData : IEquatable<PlaziusPaymentItemAdditionalData>, IPaymentItemAdditionalData
  {
    /// <summary>
    /// Номер карты или штрих код (в случае конфликта используется CardExternalIdType)
    /// </summary>
    [PublicAPI, CanBeNull]
    public string CardNumberOrBarcode { get; set; }

    /// <summary>
    /// Тип идентификатора карты
    /// Нельзя изменить указав тип CardNumber, если считана карта по штриход.
    /// </summary>
    [PublicAPI]
    public BraratroNetCardExternalIdType CardExternalIdType { get; set; }

    /// <summary>
    /// Внешний идентификатор карты (типы – Uid, CardTrack, Barcode, CardToken)
    /// </summary>
    [PublicAPI, NotNull]
    public string CardExternalId { get; set; }

    /// <summary>
    /// Расчетная сумма скидки (до оплаты)
    /// </summary>
    [PublicAPI, Obsolete("Use DiscountSums property to set individual discount sum for each order item")]
    public decimal? DiscountSum { get; set; }

    /// <summary>
    /// Расчетные суммы скидки по позициям заказа, id позиции заказа - (итоговая сумма скидки для позиции, сумма наценки для позиции) (до оплаты)
    /// </summary>
    [CanBeNull]
    [PublicAPI]
    public Dictionary<Guid, (decimal, decimal)> DiscountSums { get; set; }

    /// <inheritdoc />
    public bool Equals(PlaziusPaymentItemAdditionalData other)
    {
      if (other == null)
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      // The obsolete DiscountSum is still compared. Two instances that differ only in it are not
      // equal.
      if (CardExternalIdType != other.CardExternalIdType || !string.Equals(CardNumberOrBarcode, other.CardNumberOrBarcode) ||
          !string.Equals(CardExternalId, other.CardExternalId) || DiscountSum != other.DiscountSum)
      {
        return false;
      }

      // Two null dictionaries are equal. A null dictionary and an empty one are not equal, as the
      // next check shows.
      if (DiscountSums == null && other.DiscountSums == null)
      {
        return true;
      }

      if (DiscountSums == null || other.DiscountSums == null || DiscountSums.Count != other.DiscountSums.Count)
      {
        return false;
      }

      // The counts are already equal, so every key of this dictionary must be present in the other
      // with both tuple items equal. For example, {A:(10,0)} equals {A:(10.0,0)} because decimal
      // == compares values, but {A:(10,0)} does not equal {B:(10,0)}.
      return DiscountSums.All(x => other.DiscountSums.TryGetValue(x.Key, out var value) && x.Value.Item1 == value.Item1 && x.Value.Item2 == value.Item2);
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      return ReferenceEquals(this, obj) || (obj is PlaziusPaymentItemAdditionalData other && Equals(other));
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      // A constant hash keeps equal instances consistent whatever DiscountSums holds. Hash-based
      // collections then separate instances only through Equals.
      return 0;
    }
  }
}
