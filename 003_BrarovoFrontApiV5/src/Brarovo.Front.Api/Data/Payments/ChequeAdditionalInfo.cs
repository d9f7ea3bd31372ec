using System;
using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Payments
{
  /// <summary>
  /// Класс, содержащий специфичные для кассы данные
  /// </summary>
  [Serializable]
  [PublicAPI]
  public sealed class ChequeAdditionalInfo
  {
    /// <summary>
    /// Требуется ли печатать чек
    /// </summary>
    public bool NeedReceipt { get; }

    /// <summary>
    /// Телефон для отправки чека по СМС
    /// </summary>
    [CanBeNull]
    public string Phone { get; }

    /// <summary>
    /// Адрес для отправки чека по почте
    /// </summary>
    [CanBeNull]
    public string Email { get; }

    /// <summary>
    /// Место расчетов
    /// </summary>
    [CanBeNull]
    public string SettlementPlace { get; }

    /// <param name="needReceipt">Требуется ли печатать чек</param>
    /// <param name="phone">Телефон для отправки чека по СМС</param>
    /// <param name="email">Адрес для отправки чека по почте</param>
    /// <param name="settlementPlace">Место расчетов</param>
    public ChequeAdditionalInfo(bool needReceipt, string phone, string email, string settlementPlace)
    {
      // At least one receipt channel is required. For example, needReceipt false with phone "" and
      // email null throws. needReceipt false with only a phone is accepted. An empty string counts
      // as absent.
      if (!needReceipt && string.IsNullOrEmpty(phone) && string.IsNullOrEmpty(email))
        throw new ArgumentException("At least one kind of receipt must be selected: paper, sms or email. Specify phone number, email address for e-receipt or set 'needReceipt' to true for printing a paper receipt.");
      
      // email and settlementPlace pass through ValidateString with limits of 60 and 500. phone is
      // stored without that check.
      email.ValidateString(60, true, true, nameof(email));
      settlementPlace.ValidateString(500, true, true, nameof(settlementPlace));

      NeedReceipt = needReceipt;
      Phone = phone;
      Email = email;
      SettlementPlace = settlementPlace;
    }
  }
}
