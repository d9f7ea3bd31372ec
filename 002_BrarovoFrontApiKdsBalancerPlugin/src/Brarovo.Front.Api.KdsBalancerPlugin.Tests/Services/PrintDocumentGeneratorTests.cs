/*
 * Compiles the Razor templates named in the settings and renders a pick list and a spec-grill slip
 * for a mocked order of two burgers with one modifier. Each output is parsed as XML, and its text
 * is checked for the order number, the line name, the amounts and the names. The runner is pointed
 * at the plug-in assembly and the Front API assembly before compiling.
 */
using System.Xml.Linq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Microsoft.Extensions.Logging;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

public sealed class PrintDocumentGeneratorTests
{
    [Fact]
    public void GenerateDocuments_ShippedTemplates_RenderPrinterMarkup()
    {
        var itemId = Guid.NewGuid();
        // The tag group shares its id with the item, and the product and the modifier both carry a
        // tag from that group; the same group is passed as the grouping argument below.
        var tagGroup = Mock.Of<IProductTagGroup>(g => g.Id == itemId);
        var tags = new[] { Mock.Of<IProductTag>(t => t.Group == tagGroup) };
        var modifier = Mock.Of<IKitchenOrderModifierItem>(m =>
            m.Amount == 1 && m.Product == Mock.Of<IProduct>(p => p.Name == "Сыр & бекон" && p.ProductTags == tags));
        var item = Mock.Of<IKitchenOrderProductItem>(i => i.Id == itemId && i.Amount == 2
            && i.Product == Mock.Of<IProduct>(p => p.Name == "Бургер" && p.ProductTags == tags) && i.Modifiers == new[] { modifier });
        var order = Mock.Of<IKitchenOrder>(o => o.Number == 7 && o.Items == new IKitchenOrderCookingItem[] { item });
        var razorRunner = new RazorRunnerService();
        razorRunner.UpdateRazorAssemblyReference(typeof(RazorRunnerService).Assembly.ManifestModule.Name, ["Brarovo.Front.Api.dll"]);
        var settings = new PluginSettings("KDS", BalancingMode.MinByOrderAmount, [], "SpecGrillTemplate.cshtml",
            "PickListTemplate.cshtml", 0, false, true, 0, true, LogLevel.Information, 24, null);
        var sut = new PrintDocumentGenerator(razorRunner, settings, Mock.Of<IPluginLogger>(), Mock.Of<IPluginContextService>());
        sut.CompileTemplates();

        // XElement.Parse fails unless the rendered text is well-formed XML, so the ampersand in
        // the modifier name must come out escaped.
        var pickList = XElement.Parse(sut.GeneratePickListDocument(order, tagGroup, "Линия 1"));
        var slip = XElement.Parse(sut.GenerateSpecGrillDocument(order, tagGroup, tagGroup, "КТ#3", "Линия 1", itemId));

        pickList.Value.Should().Contain("№ 7").And.Contain("Линия 1").And.Contain("2 x Бургер").And.Contain("1 x Сыр & бекон");
        slip.Value.Should().Contain("КТ#3").And.Contain("Бургер").And.Contain("* 1 x Сыр & бекон");
    }
}
