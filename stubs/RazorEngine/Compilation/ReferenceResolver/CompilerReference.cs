// Stand-in for the RazorEngine package (RazorEngine.NetStandard, not served here): only the members the plug-in and its tests call.
using System.Reflection;

namespace RazorEngine.Compilation.ReferenceResolver
{
    public abstract class CompilerReference
    {
        public static CompilerReference From(Assembly assembly) => new DirectAssemblyReference(assembly);

        public class DirectAssemblyReference : CompilerReference
        {
            public Assembly Assembly { get; }

            public DirectAssemblyReference(Assembly assembly)
            {
                Assembly = assembly;
            }
        }
    }
}
