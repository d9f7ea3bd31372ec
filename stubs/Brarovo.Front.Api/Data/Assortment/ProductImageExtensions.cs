// Stand-in for the Brarovo Front SDK (the host's API): only what 003, the plug-in and its tests use.
namespace Brarovo.Front.Api.Data.Assortment
{
	public static class ProductImageExtensions
	{
		public static byte[] TryGetProductMenuImage(this IProduct product)
		{
			return PluginContext.Operations.TryGetProductMenuImage(product);
		}

		public static byte[] TryGetProductGroupMenuImage(this IProductGroup productGroup)
		{
			return PluginContext.Operations.TryGetProductGroupMenuImage(productGroup);
		}
	}
}
