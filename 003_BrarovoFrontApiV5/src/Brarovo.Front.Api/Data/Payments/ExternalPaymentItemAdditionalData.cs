using System;
using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Payments
{
  /// <summary>
  /// Дополнительные данные (кроме типа оплаты) для внешней оплаты
  /// </summary>
  [Serializable]
  public sealed class ExternalPaymentItemAdditionalData : IEquatable<ExternalPaymentItemAdditionalData>, IPaymentItemAdditionalData
  {
    /// <summary>
    /// Дополнительные данные, которые необходимо передать плагину, чтобы выполнить оплату
    /// </summary>

    [CanBeNull]
    public string CustomData { get; set; }

    public bool Equals(ExternalPaymentItemAdditionalData other)
    {
      if (other == null)
      {
        return false;
      }

      // The string == operator compares ordinally, so two null CustomData values count as equal.
      return ReferenceEquals(this, other) || CustomData == other.CustomData;
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      return ReferenceEquals(this, obj) || (obj is ExternalPaymentItemAdditionalData other && Equals(other));
    }

    public override int GetHashCode()
    {
      // Null hashes like string.Empty. This matches Equals, because equal values always give equal
      // hashes.
      return ReferenceEquals(CustomData, null) ? string.Empty.GetHashCode() : CustomData.GetHashCode();
    }
  }
}
