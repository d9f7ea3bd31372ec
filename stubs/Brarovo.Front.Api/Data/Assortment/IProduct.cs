// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.Data.Assortment
{
	public interface IProduct
	{
		Guid Id { get; }
		string Name { get; }
		string Number { get; }
		IReadOnlyList<IProductTag> ProductTags { get; }
	}
}
