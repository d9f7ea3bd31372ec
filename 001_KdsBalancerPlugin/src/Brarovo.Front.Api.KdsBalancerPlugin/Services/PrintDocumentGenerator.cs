/*
 * Each Generate call reads its template file and wraps the arguments in a Razor model. The model
 * also carries the logger and IPluginContextService, so templates can log and query the host. The
 * call then returns the text rendered by IRazorRunnerService.RunCompile. CompileTemplates
 * registers both templates with their model types, using each template's text as its key.
 */
using System;
using System.IO;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Razor;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services;

/// <summary>
/// Формирует разметку документов печати (пик-лист, слип гриля) по шаблонам Razor из настроек плагина.
/// </summary>
internal sealed class PrintDocumentGenerator : IPrintDocumentGenerator
{
    private readonly IRazorRunnerService _razorRunnerService;
    private readonly PluginSettings _settings;
    private readonly IPluginLogger _logger;
    private readonly IPluginContextService _pluginContextService;

    public PrintDocumentGenerator(IRazorRunnerService razorRunnerService, PluginSettings settings, IPluginLogger logger,
        IPluginContextService pluginContextService)
    {
        CheckThat.IsNotNull(razorRunnerService, nameof(razorRunnerService));
        CheckThat.IsNotNull(settings, nameof(settings));
        CheckThat.IsNotNull(logger, nameof(logger));
        CheckThat.IsNotNull(pluginContextService, nameof(pluginContextService));
        _razorRunnerService = razorRunnerService;
        _settings = settings;
        _logger = logger;
        _pluginContextService = pluginContextService;
    }

    public string GeneratePickListDocument(IKitchenOrder kitchenOrder, IProductTagGroup smartGrillTag, string lineName)
    {
        // The template is read again on every call, so an edited file takes effect at the next
        // print, and a missing file makes File.ReadAllText throw instead of yielding an empty
        // document.
        return _razorRunnerService.RunCompile(ReadTemplate(_settings.PickListTemplatePath), new PickListModel
        {
            KitchenOrder = kitchenOrder,
            SgTag = smartGrillTag,
            LineName = lineName,
            Log = _logger,
            ContextService = _pluginContextService
        });
    }

    public string GenerateSpecGrillDocument(IKitchenOrder kitchenOrder, IProductTagGroup sgTag, IProductTagGroup psgTag,
        string cashName, string lineName, Guid orderItemId)
    {
        // Same flow as the pick list, but the SpecGrillModel also carries both tag groups, the
        // cash name and the one order item id.
        return _razorRunnerService.RunCompile(ReadTemplate(_settings.SpecialGrillTemplatePath), new SpecGrillModel
        {
            KitchenOrder = kitchenOrder,
            SgTag = sgTag,
            PsgTag = psgTag,
            CashName = cashName,
            LineName = lineName,
            OrderItemId = orderItemId,
            Log = _logger,
            ContextService = _pluginContextService
        });
    }

    /// <summary>
    /// Заранее компилирует шаблоны, чтобы первая печать не ждала компиляции.
    /// </summary>
    public void CompileTemplates()
    {
        var pickListTemplate = ReadTemplate(_settings.PickListTemplatePath);
        // The template text doubles as its key, so any edit to the file produces a different key.
        _razorRunnerService.Compile(pickListTemplate, pickListTemplate, typeof(PickListModel));
        var specGrillTemplate = ReadTemplate(_settings.SpecialGrillTemplatePath);
        _razorRunnerService.Compile(specGrillTemplate, specGrillTemplate, typeof(SpecGrillModel));
    }

    // Относительный путь шаблона считается от папки сборки плагина.
    private static string ReadTemplate(string path)
    {
        // Path.Combine returns path as is when it is rooted, so absolute paths in settings work
        // too. Example: an assembly in C:\App with Templates\pick.cshtml reads
        // C:\App\Templates\pick.cshtml.
        return File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(PrintDocumentGenerator).Assembly.Location), path));
    }
}
