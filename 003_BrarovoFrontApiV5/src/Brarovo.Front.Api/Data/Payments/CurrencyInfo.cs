using System;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Organization;

namespace Brarovo.Front.Api.Data.Payments
{
  /// <summary>
  /// Информация о курсе и пересчитанная сумма
  /// </summary>
  [Serializable]
  [PublicAPI]
  public sealed class CurrencyInfo
  {
    /// <summary>
    /// Курс
    /// </summary>
    public decimal Rate { get; }

    /// <summary>
    /// Сумма в дополнительной валюте
    /// </summary>
    public decimal Sum { get; }

    /// <summary>
    /// Дополнительная валюта
    /// </summary>
    public IAdditionalCurrency AdditionalCurrency { get; }

    /// <param name="rate">Курс</param>
    /// <param name="sum">Сумма в дополнительной валюте</param>
    /// <param name="currency">Дополнительная валюта</param>
    public CurrencyInfo(decimal rate, decimal sum, IAdditionalCurrency currency)
    {
      // Rate, Sum and AdditionalCurrency are stored as given. Sum is not recalculated from Rate,
      // and zero, negative or null values are accepted.
      Rate = rate;
      Sum = sum;
      AdditionalCurrency = currency;
    }
  }
}
