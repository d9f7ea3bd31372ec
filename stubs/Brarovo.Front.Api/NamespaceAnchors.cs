// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
// These namespaces hold nothing that 003, the plug-in or its tests use; their files name them in using lines.
namespace Brarovo.Front.Api.Exceptions
{
}

namespace Brarovo.Front.Api.Editors.Stubs
{
	internal static class NamespaceAnchor
	{
	}
}

namespace Brarovo.Front.Api.Data.View
{
	internal static class NamespaceAnchor
	{
	}
}

namespace Brarovo.Front.Api.Data.Organization.Production
{
	internal static class NamespaceAnchor
	{
	}
}

namespace Brarovo.Front.Api.V9Preview3
{
	internal static class NamespaceAnchor
	{
	}
}
