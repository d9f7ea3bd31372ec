// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Brarovo.Front.Api;

namespace Brarovo.Front.Host
{
    /// <summary>
    /// Front's IOperationServiceInternal (382 members): each call goes to the FrontOperations method of the same
    /// name and parameter types; a member it lacks throws NotSupportedException.
    /// </summary>
    internal class OperationProxy : DispatchProxy
    {
        private readonly ConcurrentDictionary<MethodInfo, MethodInfo> targets = new ConcurrentDictionary<MethodInfo, MethodInfo>();
        private FrontOperations operations;

        public static IOperationServiceInternal Create(FrontOperations operations)
        {
            var proxy = DispatchProxy.Create<IOperationServiceInternal, OperationProxy>();
            ((OperationProxy)(object)proxy).operations = operations;
            return proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            var target = targets.GetOrAdd(targetMethod, m => typeof(FrontOperations).GetMethod(m.Name,
                m.GetParameters().Select(p => p.ParameterType).ToArray()));
            if (target == null)
            {
                throw new NotSupportedException($"The stand-in Front does not implement IOperationServiceInternal.{targetMethod.Name}.");
            }

            try
            {
                return target.Invoke(operations, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
