/*
 * Wraps a RazorEngine service. It sets the assemblies that templates may reference, renders a
 * template with a model, and compiles a template ahead under a key for a model type.
 */
using System;
using System.Collections.Generic;
using RazorEngine.Templating;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IRazorRunnerService
{
    IRazorEngineService Engine { get; }

    void UpdateRazorAssemblyReference(string brarovoApiAssemblyToUse, IEnumerable<string> allowedAssembliesReferences);

    string RunCompile(string template, object model);

    void Compile(string template, string key, Type modelType);
}
