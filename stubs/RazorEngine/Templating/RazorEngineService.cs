// Stand-in for the RazorEngine package (RazorEngine.NetStandard, not served here): only the members the plug-in and its tests call.
// Templates are compiled and run by the RazorLight package. The compiler sees the assemblies that the reference
// resolver names (all loaded assemblies without one, as RazorEngine does), besides those that RazorLight needs itself.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using Microsoft.CodeAnalysis;
using RazorEngine.Compilation.ReferenceResolver;
using RazorEngine.Configuration;
using RazorLight;

namespace RazorEngine.Templating
{
    public sealed class RazorEngineService : IRazorEngineService
    {
        // Like RazorEngine, encodes only the characters that markup needs encoded (not letters of other alphabets).
        private static readonly HtmlEncoder Encoder = HtmlEncoder.Create(UnicodeRanges.All);

        private readonly object _compileLock = new object();
        private readonly RazorLightEngine _engine;

        private RazorEngineService(IReferenceResolver referenceResolver)
        {
            var assemblies = referenceResolver == null
                ? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                : referenceResolver.GetReferences(null).OfType<CompilerReference.DirectAssemblyReference>().Select(r => r.Assembly);

            _engine = new RazorLightEngineBuilder()
                .UseNoProject()
                .SetOperatingAssembly(typeof(RazorEngineService).Assembly)
                .AddMetadataReferences(assemblies
                    .Where(a => !string.IsNullOrEmpty(a.Location))
                    .Select(a => (MetadataReference)MetadataReference.CreateFromFile(a.Location))
                    .ToArray())
                .AddPrerenderCallbacks(page => ((TemplatePageBase)page).HtmlEncoder = Encoder)
                .UseMemoryCachingProvider()
                .Build();
        }

        public static IRazorEngineService Create() => new RazorEngineService(null);

        public static IRazorEngineService Create(TemplateServiceConfiguration config) => new RazorEngineService(config.ReferenceResolver);

        public void Compile(string templateSource, string name, Type modelType = null)
        {
            lock (_compileLock)
            {
                _engine.Options.DynamicTemplates[GetKey(name)] = templateSource;
                _engine.CompileTemplateAsync(GetKey(name)).GetAwaiter().GetResult();
            }
        }

        public string Run(string name, Type modelType = null, object model = null)
        {
            var template = _engine.CompileTemplateAsync(GetKey(name)).GetAwaiter().GetResult();

            return _engine.RenderTemplateAsync(template, model).GetAwaiter().GetResult();
        }

        public string RunCompile(string templateSource, string name, Type modelType = null, object model = null)
        {
            lock (_compileLock)
            {
                if (!_engine.Handler.Cache.Contains(GetKey(name)))
                    Compile(templateSource, name, modelType);
            }

            return Run(name, modelType, model);
        }

        // A name may be any text (even a template's own source); RazorLight gets a plain key for it.
        private static string GetKey(string name) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(name)));
    }
}
