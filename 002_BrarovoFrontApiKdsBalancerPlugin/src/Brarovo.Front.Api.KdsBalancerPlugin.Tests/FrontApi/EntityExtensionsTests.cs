/*
 * Checks that the extension methods on products, product groups and restaurant sections return
 * exactly what the matching IOperationService call returns. The IOperationService here is the mock
 * that InitializePluginContext registers as the plug-in's operation service.
 */
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Organization.Sections;
using FluentAssertions;
using Moq;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.FrontApi
{
    [Collection(FrontApiCollection.Name)]
    public sealed class EntityExtensionsTests
    {
        [Fact]
        public void Extensions_AskTheOperationService()
        {
            var operations = FrontApiCollection.InitializePluginContext();
            var product = Mock.Of<IProduct>();
            var group = Mock.Of<IProductGroup>();
            var parentGroup = Mock.Of<IProductGroup>();
            var section = Mock.Of<IRestaurantSection>();
            var schema = Mock.Of<ISectionSchema>();
            // Each setup matches only its own argument instance, so BeSameAs below also proves
            // that the extension passed its receiver through unchanged.
            operations.Setup(o => o.TryGetParentByProduct(product)).Returns(group);
            operations.Setup(o => o.TryGetParentByProductGroup(group)).Returns(parentGroup);
            operations.Setup(o => o.GetChildProductsByProductGroup(group)).Returns([product]);
            operations.Setup(o => o.TryGetSectionSchemaByRestaurantSection(section)).Returns(schema);

            product.TryGetParent().Should().BeSameAs(group);
            group.TryGetParent().Should().BeSameAs(parentGroup);
            group.GetChildProducts().Should().Equal(product);
            section.TryGetSectionSchema().Should().BeSameAs(schema);
        }
    }
}
