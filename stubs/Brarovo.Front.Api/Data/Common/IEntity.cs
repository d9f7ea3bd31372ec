// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.Data.Common
{
	public interface IEntity : ISerializable
	{
		Guid Id { get; }
	}
}
