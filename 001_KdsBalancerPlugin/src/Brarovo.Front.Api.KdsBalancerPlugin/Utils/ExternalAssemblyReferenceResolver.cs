/*
 * Tells the Razor template compiler which assemblies it may reference: a fixed base set, the named
 * assembly, and the allowed extra names. Assemblies are matched case-insensitively by manifest
 * module file name. GetReferences filters the assemblies currently loaded in the app domain, so a
 * listed assembly that is not loaded is not referenced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RazorEngine.Compilation;
using RazorEngine.Compilation.ReferenceResolver;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Utils;

internal sealed class ExternalAssemblyReferenceResolver : IReferenceResolver
{
    private static readonly string[] BaseAssemblies =
    {
        "mscorlib.dll",
        "netstandard.dll",
        "System.dll",
        "System.Core.dll",
        "RazorEngine.NetStandard.dll",
        "Microsoft.CSharp.dll"
    };

    private readonly HashSet<string> _moduleNames;

    public ExternalAssemblyReferenceResolver(string assemblyName, IEnumerable<string> allowedReferences)
    {
        _moduleNames = new HashSet<string>(BaseAssemblies.Append(assemblyName).Concat(allowedReferences),
            StringComparer.OrdinalIgnoreCase);
    }

    public IEnumerable<CompilerReference> GetReferences(TypeContext context, IEnumerable<CompilerReference> includeAssemblies = null)
    {
        // Dynamic assemblies are always skipped, even when their module name is listed.
        return AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic && _moduleNames.Contains(a.ManifestModule.Name))
            .Select(CompilerReference.From);
    }
}
