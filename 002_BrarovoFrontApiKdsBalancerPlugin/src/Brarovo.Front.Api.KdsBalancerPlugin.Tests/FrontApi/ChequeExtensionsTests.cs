#pragma warning disable SYSLIB0011
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;
using Brarovo.Front.Api.Data.Cheques;
using FluentAssertions;
using Moq;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.FrontApi
{
    public sealed class ChequeExtensionsTests
    {
        [Fact]
        public void Serialization_RoundTripsTheMarkup()
        {
            var extensions = new ChequeExtensions { BeforeHeader = XElement.Parse("<line>Ваш заказ</line>"), AfterFooter = XElement.Parse("<f a=\"1\"/>") };
            var formatter = new BinaryFormatter();
            using var stream = new MemoryStream();

            formatter.Serialize(stream, extensions);
            // Rewinds the stream so Deserialize reads from the start of what Serialize just wrote.
            stream.Position = 0;
            var copy = (ChequeExtensions)formatter.Deserialize(stream);

            copy.BeforeHeader.ToString().Should().Be("<line>Ваш заказ</line>");
            // XElement.ToString puts a space before the self-closing slash, so the expected text
            // differs from the parsed input.
            copy.AfterFooter.ToString().Should().Be("<f a=\"1\" />");
            copy.AfterHeader.Should().BeNull();
        }
    }
}
