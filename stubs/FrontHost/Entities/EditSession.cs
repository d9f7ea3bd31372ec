// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using Brarovo.Front.Api.Editors;

namespace Brarovo.Front.Host.Entities
{
    /// <summary>Front's edit session; the plug-in only creates it, so it holds nothing.</summary>
    public sealed class EditSession : IEditSession
    {
    }
}
