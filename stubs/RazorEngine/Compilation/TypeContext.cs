// Stand-in for the RazorEngine package (RazorEngine.NetStandard, not served here): only the members the plug-in and its tests call.
namespace RazorEngine.Compilation
{
    public class TypeContext
    {
    }
}
