using System;
using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Payments
{
  /// <summary>
  /// Дополнительные данные (кроме типа оплаты) для оплаты картой
  /// </summary>
  [Serializable]
  public sealed class BraratroCard51PaymentItemAdditionalData : IEquatable<BraratroCard51PaymentItemAdditionalData>, IPaymentItemAdditionalData
  {
    /// <summary>
    /// Номер карты (в мэйтэге напечатан под штрих кодом, в формате 00006-... первые 5 цифр нужно удалить (в обсервере они будут недоступны))
    /// </summary>
    [NotNull]
    public string Credential { get; set; }

    /// <summary>
    /// Область действия поиска
    /// </summary>
    public BraratroCard51SearchScope SearchScope { get; set; }

    /// <inheritdoc />
    public bool Equals(BraratroCard51PaymentItemAdditionalData other)
    {
      if (other == null)
      {
        return false;
      }

      // Credential is compared with ordinal string.Equals, so card numbers differing only in case
      // are not equal. SearchScope must match as well.
      return ReferenceEquals(this, other) || (string.Equals(Credential, other.Credential) && SearchScope == other.SearchScope);
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      return ReferenceEquals(this, obj) || (obj is BraratroCard51PaymentItemAdditionalData other && Equals(other));
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      unchecked
      {
        // For example, Credential hash h and SearchScope value 2 give (h * 397) ^ 2. The
        // multiplication may overflow, and unchecked lets it wrap instead of throwing.
        return (Credential.GetHashCode()*397) ^ (int) SearchScope;
      }
    }
  }
}
