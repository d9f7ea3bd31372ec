// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Brarovo.Front.Api.Extensions
{
	public static class XElementSerializationExtensions
	{
		public static string Serialize(this XElement element)
		{
			return element?.ToString(SaveOptions.DisableFormatting);
		}

		public static XElement Deserialize(this SerializationInfo info, string name)
		{
			var text = info.GetString(name);
			return text == null ? null : XElement.Parse(text);
		}
	}
}
