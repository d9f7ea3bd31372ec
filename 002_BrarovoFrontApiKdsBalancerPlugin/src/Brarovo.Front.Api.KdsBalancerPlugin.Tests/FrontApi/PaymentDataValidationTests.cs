/*
 * Checks argument validation in two payment data constructors: the customData of
 * CardPaymentItemAdditionalData, and the receipt choice and e-mail length of ChequeAdditionalInfo.
 */
using Brarovo.Front.Api.Data.Payments;
using FluentAssertions;
using Moq;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.FrontApi
{
    public sealed class PaymentDataValidationTests
    {
        [Fact]
        public void CardPaymentItemAdditionalData_ChecksCustomData()
        {
            // Null customData is accepted and kept as null; whitespace only is an
            // ArgumentException, and 5001 characters is out of range, with the length in the
            // message.
            new CardPaymentItemAdditionalData("4111", null).CustomData.Should().BeNull();
            var blank = () => new CardPaymentItemAdditionalData("4111", "  ");
            var tooLong = () => new CardPaymentItemAdditionalData("4111", new string('x', 5001));

            blank.Should().Throw<ArgumentException>().WithMessage("*customData*");
            tooLong.Should().Throw<ArgumentOutOfRangeException>().WithMessage("*customData*5001*");
        }

        [Fact]
        public void ChequeAdditionalInfo_NeedsAReceiptKindAndChecksLengths()
        {
            // With the first flag false and no other value given, no receipt kind is chosen, so
            // construction fails; 61 e-mail characters are too many.
            var noReceipt = () => new ChequeAdditionalInfo(false, null, null, null);
            var longEmail = () => new ChequeAdditionalInfo(true, null, new string('e', 61), null);

            noReceipt.Should().Throw<ArgumentException>();
            longEmail.Should().Throw<ArgumentOutOfRangeException>().WithMessage("*email*");
        }
    }
}
