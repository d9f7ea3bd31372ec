// Stand-in for the RazorEngine package (RazorEngine.NetStandard, not served here): only the members the plug-in and its tests call.
using RazorEngine.Compilation.ReferenceResolver;

namespace RazorEngine.Configuration
{
    public class TemplateServiceConfiguration
    {
        public IReferenceResolver ReferenceResolver { get; set; }
    }
}
