// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System;

namespace Brarovo.Front.Api
{
	public interface ILog
	{
		void Info(string message);
		void InfoFormat(string format, params object[] args);
		void Warn(string message);
		void WarnFormat(string format, params object[] args);
		void Error(string message);
		void Error(string message, Exception exception);
		void ErrorFormat(string format, params object[] args);
	}
}
