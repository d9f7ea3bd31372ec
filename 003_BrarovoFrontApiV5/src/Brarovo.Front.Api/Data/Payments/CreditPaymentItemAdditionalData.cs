/*
 * Holds the counteragent id for a credit payment and gives it value equality. Two instances are
 * equal when their ids match, and the hash comes from that id alone, so equal objects hash alike.
 */
using System;
using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Payments
{
  /// <summary>
  /// Дополнительные данные (кроме типа оплаты) для оплаты в "В долг"
  /// </summary>
  [Serializable]
  public sealed class CreditPaymentItemAdditionalData : IEquatable<CreditPaymentItemAdditionalData>, IPaymentItemAdditionalData
  {
    /// <summary>
    ///  Персона
    /// </summary>
    public Guid CounteragentUserId { get; set; }

    public bool Equals(CreditPaymentItemAdditionalData other)
    {
      if (other == null)
      {
        return false;
      }

      return ReferenceEquals(this, other) || CounteragentUserId == other.CounteragentUserId;
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      // The type test rejects objects of any other type, including other additional-data kinds,
      // before ids are compared.
      return ReferenceEquals(this, obj) || (obj is CreditPaymentItemAdditionalData other && Equals(other));
    }

    public override int GetHashCode()
    {
      return CounteragentUserId.GetHashCode();
    }
  }
}
