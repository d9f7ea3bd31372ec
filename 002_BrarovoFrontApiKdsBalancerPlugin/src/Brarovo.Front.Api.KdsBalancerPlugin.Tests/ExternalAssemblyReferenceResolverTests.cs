using System;
using System.Collections.Generic;
using System.Linq;
using FluentAssertions;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;            // для ExternalAssemblyReferenceResolver
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests;

/// <summary>
/// These tests compare assemblies by manifest module file name (the .dll name), ignoring case.
/// </summary>
public class ExternalAssemblyReferenceResolverTests
{
    [Fact]
    public void GetReferences_ShouldContainBasePluginAndTestAssembly()
    {
        // 1. Берём имена модулей сборок (с расширением .dll) для нашего базового плагина и тестового проекта.
        
        var basePluginName = typeof(ExternalAssemblyReferenceResolver)
            .Assembly
            .ManifestModule.Name;  // e.g. "Brarovo.Front.Api.KdsBalancerPlugin.dll"

        // The test assembly is not in the base list below. It is expected only because it is
        // passed in allowedReferences.
        var testAssemblyName = typeof(ExternalAssemblyReferenceResolverTests)
            .Assembly
            .ManifestModule.Name;  // e.g. "Brarovo.Front.Api.KdsBalancerPlugin.Tests.dll"

        // 2. Создаём наш «резолвер»:
        //    — allowedReferences = [testAssemblyName]
        var resolver = new ExternalAssemblyReferenceResolver(
            assemblyName: basePluginName,
            allowedReferences: new[] { testAssemblyName });

        // 3. Вытягиваем список имён «ручных» ссылок (DirectAssemblyReference)
        //    из того, что вернул резолвер:
        //      a) вызываем GetReferences(null, null);
        //      b) берём только ссылки типа DirectAssemblyReference;
        //      c) из них берём имена модулей (Assembly.ManifestModule.Name).
        var actualRefNames = resolver
            .GetReferences(null, null)           // возвращает IEnumerable<CompilerReference>
            .OfType<RazorEngine.Compilation.ReferenceResolver.CompilerReference.DirectAssemblyReference>()
            .Select(r => r.Assembly.ManifestModule.Name) // имя «ручной» сборки
            .ToList();

        // 4. Собираем множество имён сборок, которые должны были попасть в ссылки:
        //    — базовые сборки и сам плагин, если они действительно загружены в AppDomain;
        //    — плюс testAssemblyName из allowedReferences.
        
        var loadedNames = AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic)
            .Select(a => a.ManifestModule.Name)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        // Only names actually loaded in the current AppDomain are expected. Files that a given
        // runtime never loads drop out instead of failing the test.
        var expectedBaseLoaded = new[]
            {
                "mscorlib.dll",
                "netstandard.dll",
                "System.dll",
                "System.Core.dll",
                "RazorEngine.NetStandard.dll",
                "Microsoft.CSharp.dll",
                basePluginName
            }
            .Where(n => loadedNames.Contains(n))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        // Дополнительно включаем в проверку сборку, переданную в allowedReferences
        expectedBaseLoaded.Add(testAssemblyName);

        // И ровно эти же сборки — без «посторонних»:
        actualRefNames.Should()
            .BeSubsetOf(expectedBaseLoaded,
                because: "actual — это ровно subset от expectedBaseLoaded");

        // 5. Для надёжности проверяем по отдельности:
        foreach (var name in expectedBaseLoaded)
        {
            // BeSubsetOf alone would pass on an empty result. Requiring every expected name here
            // makes the two checks together demand the same set of names.
            actualRefNames.Should()
                .Contain(name, because: $"должна быть сборка «{name}» (из базового фильтра или allowed)");
        }
    }
}
