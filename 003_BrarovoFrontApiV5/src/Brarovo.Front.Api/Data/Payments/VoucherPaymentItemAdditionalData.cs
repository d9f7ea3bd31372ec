/*
 * Holds a voucher count for a voucher payment and compares instances by that count alone. The hash
 * is the count's own hash, so equal counts hash alike.
 */
using System;
using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Payments
{
  /// <summary>
  /// Дополнительные данные (кроме типа оплаты) для оплаты ваучером
  /// </summary>
  [Serializable]
  public sealed class VoucherPaymentItemAdditionalData : IEquatable<VoucherPaymentItemAdditionalData>, IPaymentItemAdditionalData
  {
    /// <summary>
    /// Количество ваучеров
    /// </summary>
    public int Count { get; set; }

    public bool Equals(VoucherPaymentItemAdditionalData other)
    {
      if (other == null)
      {
        return false;
      }

      return ReferenceEquals(this, other) || Count == other.Count;
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      // Objects of any other type compare unequal even when they carry a matching count.
      return ReferenceEquals(this, obj) || (obj is VoucherPaymentItemAdditionalData other && Equals(other));
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      return Count.GetHashCode();
    }
  }
}
