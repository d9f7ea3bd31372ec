using System;
using FluentAssertions;
using RazorEngine.Templating;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services;

/// <summary>
/// Сьют тестов для <see cref="IRazorRunnerService"/> и его реализации <see cref="RazorRunnerService"/>.
/// </summary>
public sealed class RazorRunnerTests
{
    private readonly IRazorRunnerService _sut;

    /// <summary>
    /// xUnit builds a new class instance per test, so each test gets its own RazorRunnerService and
    /// keys only need to be unique within one test.
    /// </summary>
    public RazorRunnerTests()
    {
        _sut = new RazorRunnerService();
    }
    
    [Fact]
    public void RunCompile_SimpleTemplate_RendersCorrectly()
    {
        // 1) Подготовка
        RegisterRequiredAssemblies();
        // With Name "Иван" the expected output is "Hello, Иван!".
        const string template = "Hello, @Model.Name!";
        const string name = "Иван";
        var model = new TestModel { Name = name };
        const string templateKey = "templateKey";

        // Компилируем (CompileTemplate)
        CompileTemplate(template, templateKey, typeof(TestModel));

        // 2) Выполняем
        var actual = _sut.Engine.Run(templateKey, typeof(TestModel), model);

        // 3) Проверяем
        actual.Should().Be($"Hello, {name}!");
    }
    
    [Fact]
    public void Compile_ThenRun_MultipleTimes_UsesCachedTemplate()
    {
        // 1) Подготовка: один шаблон и две разные модели (с одинаковой формой)
        RegisterRequiredAssemblies();
        var modelType = typeof(SumModel);

        // Две модели чисел
        var modelAB = new SumModel { A = 2, B = 3 };
        var modelCD = new SumModel { A = 5, B = 7 };

        // Компилируем шаблон, который складывает A и B
        const string tpl = "Sum: @Model.A + @Model.B = @(@Model.A + @Model.B)";
        // Compiled once under this key. Both Run calls below reuse it by key with different
        // models: "Sum: 2 + 3 = 5" and "Sum: 5 + 7 = 12".
        const string key = "sumTemplate";
        CompileTemplate(tpl, key, modelType);

        // 2) Выполняем несколько раз скомпилированный шаблон
        var actual1 = _sut.Engine.Run(key, modelType, modelAB);
        var actual2 = _sut.Engine.Run(key, modelType, modelCD);

        // 3) Проверяем, что каждый рендеринг корректен
        actual1.Should().Be($"Sum: {modelAB.A} + {modelAB.B} = {modelAB.A + modelAB.B}");
        actual2.Should().Be($"Sum: {modelCD.A} + {modelCD.B} = {modelCD.A + modelCD.B}");
    }

    /// <summary>
    /// Берёт имя модуля (файл .dll) сборки, содержащей RazorRunnerService,
    /// и имя сборки, где лежит тестовый TestModel, и
    /// регистрирует их в Razor-движке.
    /// </summary>
    private void RegisterRequiredAssemblies()
    {
        var basePluginAssemblyName = typeof(RazorRunnerService).Assembly.ManifestModule.Name;
        var testAssemblyName       = typeof(RazorRunnerTests).Assembly.ManifestModule.Name;

        // The model types live in the test assembly, so its module name must be registered before
        // Compile is called.
        _sut.UpdateRazorAssemblyReference(basePluginAssemblyName, [ testAssemblyName ]);
    }

    /// <summary>
    /// Вызывает метод Compile сервиса.
    /// </summary>
    private void CompileTemplate(
        string template,
        string key,
        Type   modelType)
    {
       
        _sut.Compile(template, key, modelType);
        
    }

    /// <summary>
    /// Both model types are public because the compiled template, built outside this assembly,
    /// reads their properties.
    /// </summary>
    public sealed class TestModel { public string Name { get; set; } }
    public class SumModel { public int A { get; set; } public int B { get; set; } }
}
