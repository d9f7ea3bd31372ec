// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System;

namespace Brarovo.Front.Api.Attributes.JetBrains
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class PureAttribute : Attribute
	{
	}
}
