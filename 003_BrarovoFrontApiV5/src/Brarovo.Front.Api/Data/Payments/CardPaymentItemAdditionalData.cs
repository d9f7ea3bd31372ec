using System;
using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Payments
{
  /// <summary>
  /// Дополнительные данные (кроме типа оплаты) для оплаты картой
  /// </summary>
  [Serializable]
  public sealed class CardPaymentItemAdditionalData : IEquatable<CardPaymentItemAdditionalData>, IPaymentItemAdditionalData
  {
    /// <summary>
    /// Номер карты
    /// </summary>
    [CanBeNull]
    public string CardNumber { get; }

    /// <summary>
    /// Дополнительные данные, которые необходимо передать плагину, чтобы выполнить оплату
    /// </summary>
    [CanBeNull]
    public string CustomData { get; }

     /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="cardNumber">Номер карты</param>
    /// <param name="customData">Дополнительные данные, необходимые для выполнения оплаты</param>
    public CardPaymentItemAdditionalData([CanBeNull] string cardNumber, [CanBeNull] string customData = null)
    {
      // customData is validated before any property is assigned, and a failure leaves nothing
      // stored. cardNumber is passed through without this check.
      customData.ValidateString(5000, true, false, nameof(customData));
      CardNumber = cardNumber;
      CustomData = customData;
    }

    public bool Equals(CardPaymentItemAdditionalData other)
    {
      if (other == null)
        return false;
      // The string == operator compares ordinally and treats two nulls as equal. Both CardNumber
      // and CustomData must match.
      return ReferenceEquals(this, other) || (CardNumber == other.CardNumber && CustomData == other.CustomData);
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;
      if (ReferenceEquals(this, obj))
        return true;

      var other = obj as CardPaymentItemAdditionalData;
      return other != null && Equals(other);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // A null value hashes like string.Empty, so null and "" produce the same hash even though
        // Equals separates them. That keeps hashing consistent with Equals.
        int hashCode = (ReferenceEquals(CardNumber, null) ? string.Empty.GetHashCode() : CardNumber.GetHashCode());
        hashCode = (hashCode*397) ^ (ReferenceEquals(CustomData, null) ? string.Empty.GetHashCode() : CustomData.GetHashCode());
        return hashCode;
      }
    }
  }
}
