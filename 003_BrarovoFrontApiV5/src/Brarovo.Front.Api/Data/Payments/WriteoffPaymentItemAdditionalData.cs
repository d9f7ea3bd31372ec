using System;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api.Data.Payments
{
  /// <summary>
  /// Дополнительные данные (кроме типа оплаты) для оплаты списанием
  /// </summary>
  [Serializable]
  public sealed class WriteoffPaymentItemAdditionalData : IEquatable<WriteoffPaymentItemAdditionalData>, IPaymentItemAdditionalData
  {
    /// <summary>
    /// Причина списания
    /// </summary>
    [CanBeNull]
    public string Reason { get; set; }

    /// <summary>
    /// доля от суммы платежа, выраженная в процентах (используется для расчета суммы списания)
    /// </summary>
    [CanBeNull]
    public int? Ratio { get; set; }

    /// <summary>
    /// Пользователь, авторизовавший списание
    /// </summary>
    [CanBeNull]
    public IUser AuthorizationUser { get; set; }

    public bool Equals(WriteoffPaymentItemAdditionalData other)
    {
      if (other == null)
      {
        return false;
      }

      // The static object.Equals treats two nulls as equal and otherwise defers to each value's
      // own Equals. So a null Reason, Ratio or AuthorizationUser needs no separate check.
      return ReferenceEquals(this, other) || (Equals(Reason, other.Reason) && Equals(Ratio, other.Ratio) && Equals(AuthorizationUser, other.AuthorizationUser));
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      return ReferenceEquals(this, obj) || (obj is WriteoffPaymentItemAdditionalData other && Equals(other));
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      unchecked
      {
        int hashCode = (ReferenceEquals(Reason, null) ? string.Empty.GetHashCode() : Reason.GetHashCode());
        // Each field is folded in as (hash * 397) ^ next. unchecked lets the multiplication wrap
        // on overflow, and a null Ratio or AuthorizationUser adds 0.
        hashCode = (hashCode*397) ^ (Ratio.HasValue ? Ratio.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (AuthorizationUser != null ? AuthorizationUser.GetHashCode() : 0);
        return hashCode;
      }
    }
  }
}
