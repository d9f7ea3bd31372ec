/*
 * Splits a money amount into parts proportional to given weights, rounding each part to the host
 * restaurant's currency precision. The static constructor subscribes to restaurant-change
 * notifications and also reads the current restaurant once, so the shared precision is set before
 * the first split and kept current afterwards. Each part is the difference between consecutive
 * rounded cumulative targets, so rounding errors do not pile up and the last part takes the
 * remainder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Organization;

namespace Brarovo.Front.Api.Data.Payments
{
  [PublicAPI]
  public static class CurrencyHelper
  {
    private const int MinDecimals = -28;

    /// <summary>
    /// Digits kept after the decimal point; a negative value rounds to a power of ten instead, e.g.
    /// -2 rounds to hundreds.
    /// </summary>
    private static int fractionalPartLength;

    static CurrencyHelper()
    {
      PluginContext.Notifications.RestaurantChanged
                   .Select(x => x.Currency)
                   .Subscribe(UpdateCurrencySettings);
      UpdateCurrencySettings(PluginContext.Operations.GetHostRestaurant().Currency);
    }

    private static void UpdateCurrencySettings(ICurrencySettings currency) => fractionalPartLength = currency.FractionalPartLength;

    [NotNull]
    public static IReadOnlyList<decimal> CurrencySpecificFractionalDistributeUniformly(decimal value, [NotNull] IReadOnlyList<decimal> proportions)
    {
      if (value < 0)
        throw new ArgumentOutOfRangeException(nameof(value), value, @"value must be greater than or equal to 0.");
      if (proportions == null)
        throw new ArgumentNullException(nameof(proportions));
      if (proportions.Count == 0)
        throw new ArgumentOutOfRangeException(nameof(proportions), string.Join(", ", proportions), "proportions count must be greater than 0.");
      if (proportions.Any(w => w < 0))
        throw new ArgumentOutOfRangeException(nameof(proportions), string.Join(", ", proportions), " All proportions must be greater than or equal to 0.");
      return DistributeUniformly(proportions, value, x => x.MoneyRound(fractionalPartLength));
    }

    private static IReadOnlyList<decimal> DistributeUniformly(this IReadOnlyList<decimal> sums, decimal expectedSum,
                                                              Func<decimal, decimal> round)
    {
      if (sums.Count == 0) return sums;
      var s = sums.Sum();
      // A zero total leaves no ratio to compute, so the proportions come back unchanged rather
      // than dividing by zero.
      if (s == 0) return sums;
      var ratio = expectedSum/s;
      var res = new decimal[sums.Count];

      // Example: value 10, weights 1,1,1, two decimals. Targets are 3.33 and 6.67, so the parts
      // are 3.33 and 3.34, and the last part is 10 - 6.67 = 3.33, which sums to exactly 10.
      decimal runningTotal = 0, lastProcessed = 0;
      for (var i = 0; i < sums.Count - 1; i++)
      {
        runningTotal += sums[i];
        var shouldBeProcessed = round(runningTotal*ratio);
        res[i] = round(shouldBeProcessed - lastProcessed);
        lastProcessed = shouldBeProcessed;
      }

      res[sums.Count - 1] = round(expectedSum - lastProcessed);

      return res;
    }

    private static decimal MoneyRound(this decimal sum, int decimals)
    {
      return decimals >= 0
                     ? Math.Round(sum, decimals, MidpointRounding.AwayFromZero)
                     : Round(sum, decimals);
    }

    private static decimal Round(decimal value, int decimals)
    {
      // Below -28 the power of ten no longer fits in a decimal.
      if (decimals < MinDecimals)
      {
        throw new ArgumentOutOfRangeException(nameof(decimals), decimals, "decimals too small");
      }

      return Round(value, (decimal) Math.Pow(10, -decimals));
    }

    /// <summary>
    /// Rounds half away from zero to a multiple of the denomination, handling negatives by
    /// symmetry. For example, 250 with denomination 100 leaves remainder 50, which is not below the
    /// half, so the result is 300.
    /// </summary>
    private static decimal Round(decimal value, decimal minimumDenomination)
    {
      if (value < 0)
      {
        return -Round(-value, minimumDenomination);
      }

      Debug.Assert(value >= 0);
      var remainder = value % minimumDenomination;
      var half = minimumDenomination/2;

      if (half > remainder)
      {
        return value - remainder;
      }

      return value - remainder + minimumDenomination;
    }
  }
}
