/*
 * Finds the performance-counter instance name of the running process by walking every instance of
 * the "Process" category and reading its "ID Process" counter until one matches the current PID.
 * The lookup runs once, in the constructor, and the result is cached so every GetInstanceName call
 * returns the same string.
 */
using System.Diagnostics;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics
{
    /// <summary>
    /// Определяет название экземпляра процесса, в котором выполняется текущая версия плагина
    /// </summary>
    public sealed class DefaultInstanceNameProvider : IInstanceNameProvider
    {
        private readonly string _instanceName;

        public DefaultInstanceNameProvider()
        {
            // Because the lookup runs here, a process whose instance cannot be found makes
            // construction itself throw.
            _instanceName = GetInstanceNameInternal();
        }

        /// <summary>
        /// Возвращает название экземпляра процесса
        /// </summary>
        public string GetInstanceName() => _instanceName;

        private string GetInstanceNameInternal()
        {
            var currentProcess = Process.GetCurrentProcess();
            var category = new PerformanceCounterCategory("Process");

            foreach (var instanceName in category.GetInstanceNames())
            {
                try
                {
                    using (var idPerformanceCounter = new PerformanceCounter("Process", "ID Process", instanceName, true))
                    {
                        // NextValue returns a float, so it is cast to int to compare with the PID.
                        var processId = (int)idPerformanceCounter.NextValue();

                        if (processId == currentProcess.Id)
                            return instanceName;
                    }
                }
                catch (System.InvalidOperationException)
                {
                }
            }

            // Reached only when no instance matched, including when every counter read threw and
            // was skipped.
            throw new System.InvalidOperationException($"Cannot find instance name for process [{currentProcess.ProcessName}] " +
                                                       $"(PID={currentProcess.Id}) in category [{category.CategoryName}]");
        }
    }
}
