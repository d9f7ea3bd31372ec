using System;
using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Payments
{
  /// <summary>
  /// Класс, содержащий реквизиты организации
  /// </summary>
  [Serializable]
  [PublicAPI]
  public sealed class OrganizationDetailsInfo
  {
    /// <summary>
    /// Id организации
    /// </summary>
    public Guid CustomerId { get; }

    /// <summary>
    /// Название организации
    /// </summary>
    [NotNull]
    public string Name { get; }

    /// <summary>
    /// ИНН организации
    /// </summary>
    [CanBeNull]
    public string Code { get; }

    /// <summary>
    /// КПП организации
    /// </summary>
    [CanBeNull]
    public string AccountingReasonCode { get; }

    /// <summary>
    /// Адрес организации
    /// </summary>
    [CanBeNull]
    public string Address { get; }

    /// <summary>
    /// Индекс (часть адреса организации)
    /// </summary>
    [CanBeNull]
    public string FullAddressIndex { get; }

    /// <summary>
    /// Страна (часть адреса организации)
    /// </summary>
    [CanBeNull]
    public string FullAddressCountry { get; }

    /// <summary>
    /// Регион (часть адреса организации)
    /// </summary>
    [CanBeNull]
    public string FullAddressRegion { get; }

    /// <summary>
    /// Город (часть адреса организации)
    /// </summary>
    [CanBeNull]
    public string FullAddressCity { get; }

    /// <summary>
    /// Улица (часть адреса организации)
    /// </summary>
    [CanBeNull]
    public string FullAddressStreet { get; }

    /// <summary>
    /// Дом (часть адреса организации)
    /// </summary>
    [CanBeNull]
    public string FullAddressHouse { get; }

    /// <param name="customerId">Id организации</param>
    /// <param name="name">Название организации</param>
    /// <param name="code">ИНН организации</param>
    /// <param name="accountingReasonCode">КПП организации</param>
    /// <param name="address">Адрес организации</param>
    /// <param name="fullAddressIndex">Индекс (часть адреса организации)</param>
    /// <param name="fullAddressCountry">Страна (часть адреса организации)</param>
    /// <param name="fullAddressRegion">Регион (часть адреса организации)</param>
    /// <param name="fullAddressCity">Город (часть адреса организации)</param>
    /// <param name="fullAddressStreet">Улица (часть адреса организации)</param>
    /// <param name="fullAddressHouse">Дом (часть адреса организации)</param>
    public OrganizationDetailsInfo(Guid customerId, [NotNull] string name, [CanBeNull] string code, [CanBeNull] string accountingReasonCode,
                                   [CanBeNull] string address, [CanBeNull] string fullAddressIndex, [CanBeNull] string fullAddressCountry,
                                   [CanBeNull] string fullAddressRegion, [CanBeNull] string fullAddressCity, [CanBeNull] string fullAddressStreet,
                                   [CanBeNull] string fullAddressHouse)
    {
      // Only name is required. Every other text field may be null and is stored unchanged.
      if (name == null)
        throw new ArgumentNullException(nameof(name));
      
      CustomerId = customerId;
      Name = name;
      // Address is kept alongside the separate FullAddress* parts. Nothing combines or
      // cross-checks them, so they can disagree.
      Address = address;
      Code = code;
      AccountingReasonCode = accountingReasonCode;
      FullAddressIndex = fullAddressIndex;
      FullAddressCountry = fullAddressCountry;
      FullAddressRegion = fullAddressRegion;
      FullAddressCity = fullAddressCity;
      FullAddressStreet = fullAddressStreet;
      FullAddressHouse = fullAddressHouse;
    }
  }
}
