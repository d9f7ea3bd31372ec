// Stand-in for the RazorEngine package (RazorEngine.NetStandard, not served here): only the members the plug-in and its tests call.
using System.Collections.Generic;

namespace RazorEngine.Compilation.ReferenceResolver
{
    public interface IReferenceResolver
    {
        IEnumerable<CompilerReference> GetReferences(TypeContext context, IEnumerable<CompilerReference> includeAssemblies = null);
    }
}
