/*
 * Base class for objects passed between application domains. Returning a null lease keeps remoting
 * from expiring them, and the first Dispose hands the object to the static Disconnect hook.
 */
using System;
using System.Threading;

namespace Brarovo.Front.Api.RemotingHelpers
{
	internal abstract class DisconnectableMarshalByRefObject : MarshalByRefObject, IDisposable
	{
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public void Dispose()
		{
			// The atomic flag swap means repeated or concurrent Dispose calls skip Disconnect
			// after the first one.
			if (Interlocked.CompareExchange(ref disposed, IsDisposed, IsNotDisposed) == IsNotDisposed)
			{
				Disconnect(this);
			}
		}

		internal static Func<MarshalByRefObject, bool> Disconnect;

		private const int IsNotDisposed = 0;

		private const int IsDisposed = 1;

		private int disposed;
	}
}
