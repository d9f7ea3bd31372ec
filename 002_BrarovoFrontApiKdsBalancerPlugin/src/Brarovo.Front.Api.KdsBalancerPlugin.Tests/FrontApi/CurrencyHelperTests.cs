/*
 * Checks that CurrencyHelper splits an amount in proportion to weights, rounds the parts to the
 * host restaurant's fractional length without losing the total, and rejects a negative amount.
 */
using System.Reactive.Linq;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Payments;
using FluentAssertions;
using Moq;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.FrontApi
{
    [Collection(FrontApiCollection.Name)]
    public sealed class CurrencyHelperTests
    {
        [Fact]
        public void CurrencySpecificFractionalDistributeUniformly_RoundsToTheHostCurrencyAndKeepsTheSum()
        {
            // RestaurantChanged is stubbed with an observable that never emits, so no restaurant
            // change arrives during the test.
            var notifications = Mock.Of<INotificationService>(n => n.RestaurantChanged == Observable.Never<IRestaurant>());
            var operations = FrontApiCollection.InitializePluginContext(notifications: notifications);
            operations.Setup(o => o.GetHostRestaurant())
                .Returns(Mock.Of<IRestaurant>(r => r.Currency == Mock.Of<ICurrencySettings>(c => c.FractionalPartLength == 2)));

            var parts = CurrencyHelper.CurrencySpecificFractionalDistributeUniformly(10m, [1m, 1m, 1m]);

            // Ten over three equal weights is 3.333…; with two decimals the parts round to 3.33,
            // and the leftover cent lands on the middle part, so the sum stays 10.00.
            parts.Should().Equal(3.33m, 3.34m, 3.33m);
            var negative = () => CurrencyHelper.CurrencySpecificFractionalDistributeUniformly(-1m, [1m]);
            negative.Should().Throw<ArgumentOutOfRangeException>();
        }
    }
}
