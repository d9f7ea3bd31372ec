/*
 * Holds one RazorEngine service that renders and precompiles templates for the plugin. The engine
 * is created lazily with default settings on first access to Engine, or replaced outright by
 * UpdateRazorAssemblyReference with one that resolves references through
 * ExternalAssemblyReferenceResolver. Both compile methods go through Engine.
 */
using System;
using System.Collections.Generic;
using RazorEngine.Configuration;
using RazorEngine.Templating;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services
{
    internal sealed class RazorRunnerService : IRazorRunnerService
    {
        private readonly object _syncLock = new object();
        private IRazorEngineService _engine;

        public IRazorEngineService Engine
        {
            get
            {
                // Double-checked locking, so concurrent first reads create a single default
                // engine.
                if (_engine == null)
                {
                    lock (_syncLock)
                    {
                        if (_engine == null)
                            _engine = RazorEngineService.Create();
                    }
                }

                return _engine;
            }
            set => _engine = value;
        }

        /// <summary>
        /// Assigns the new engine without taking _syncLock; later calls through Engine use this
        /// instance.
        /// </summary>
        public void UpdateRazorAssemblyReference(string brarovoApiAssemblyToUse, IEnumerable<string> allowedAssembliesReferences)
        {
            _engine = RazorEngineService.Create(new TemplateServiceConfiguration
            {
                ReferenceResolver = new ExternalAssemblyReferenceResolver(brarovoApiAssemblyToUse, allowedAssembliesReferences)
            });
        }

        /// <summary>
        /// The template text doubles as its cache key, so identical text reuses the compiled
        /// template. Types with no namespace, anonymous types among them, are passed with a null
        /// model type.
        /// </summary>
        public string RunCompile(string template, object model)
        {
            var modelType = model?.GetType();

            return Engine.RunCompile(
                template,
                template,
                modelType: modelType?.Namespace != null ? modelType : null,
                model: model);
        }

        /// <summary>
        /// Precompiles under a caller-chosen key with an explicit model type.
        /// </summary>
        public void Compile(string template, string key, Type modelType)
        {
            Engine.Compile(template, key, modelType);
        }
    }
}
