// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System.Xml.Linq;

namespace Brarovo.Front.Api.Data.Print
{
	public class Document
	{
		public XElement Markup { get; set; }
	}
}
