/*
 * Carries a card number for a card payment, with value equality based only on that number,
 * compared ordinally by string.Equals, and a hash taken from the same number.
 */
using System;
using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Payments
{
  /// <summary>
  /// Дополнительные данные (кроме типа оплаты) для оплаты картой
  /// </summary>
  [Serializable]
  [PublicAPI]
  public sealed class PlastekPaymentItemAdditionalData : IEquatable<PlastekPaymentItemAdditionalData>, IPaymentItemAdditionalData
  {
    /// <summary>
    /// Номер карты пластик из 19 символов
    /// </summary>
    [NotNull]
    public string PlastekCardNumber { get; set; }

    /// <inheritdoc />
    public bool Equals(PlastekPaymentItemAdditionalData other)
    {
      if (other == null)
      {
        return false;
      }

      return ReferenceEquals(this, other) || string.Equals(PlastekCardNumber, other.PlastekCardNumber);
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      return ReferenceEquals(this, obj) || (obj is PlastekPaymentItemAdditionalData other && Equals(other));
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      // PlastekCardNumber has to be set before hashing, because calling GetHashCode on a null
      // string throws.
      return PlastekCardNumber.GetHashCode();
    }
  }
}
