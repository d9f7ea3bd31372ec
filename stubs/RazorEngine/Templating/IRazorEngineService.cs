// Stand-in for the RazorEngine package (RazorEngine.NetStandard, not served here): only the members the plug-in and its tests call.
using System;

namespace RazorEngine.Templating
{
    public interface IRazorEngineService
    {
        /// <summary>
        /// These string-keyed forms are interface members here; in RazorEngine they are extension
        /// methods.
        /// </summary>
        void Compile(string templateSource, string name, Type modelType = null);

        string Run(string name, Type modelType = null, object model = null);

        string RunCompile(string templateSource, string name, Type modelType = null, object model = null);
    }
}
