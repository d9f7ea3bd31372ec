using System.Collections.Generic;

using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Assortment
{
	/// <summary>
	/// The same Get/TryGet pairing as ProductExtensions. Get variants are annotated never null, and
	/// TryGet variants may return null.
	/// </summary>
	public static class ProductGroupExtensions
	{
		/// <summary>
		/// Возвращает родительскую группу
		/// </summary>
		[CanBeNull]
		public static IProductGroup TryGetParent([NotNull] this IProductGroup productGroup)
		{
			// Returns null when the host reports no parent for this group.
			return PluginContext.Operations.TryGetParentByProductGroup(productGroup);
		}

		/// <summary>
		/// Возвращает дочерние продукты; не вернет null
		/// </summary>
		[NotNull]
		public static IReadOnlyList<IProduct> GetChildProducts([NotNull] this IProductGroup productGroup)
		{
			return PluginContext.Operations.GetChildProductsByProductGroup(productGroup);
		}

		/// <summary>
		/// Возвращает дочерние продукты; может вернуть null
		/// </summary>
		[CanBeNull]
		public static IReadOnlyList<IProduct> TryGetChildProducts([NotNull] this IProductGroup productGroup)
		{
			return PluginContext.Operations.TryGetChildProductsByProductGroup(productGroup);
		}

		/// <summary>
		/// Возвращает дочерние группы; не вернет null
		/// </summary>
		[NotNull]
		public static IReadOnlyList<IProductGroup> GetChildGroups([NotNull] this IProductGroup productGroup)
		{
			return PluginContext.Operations.GetChildGroupsByProductGroup(productGroup);
		}

		/// <summary>
		/// Возвращает дочерние группы; может вернуть null
		/// </summary>
		[CanBeNull]
		public static IReadOnlyList<IProductGroup> TryGetChildGroups([NotNull] this IProductGroup productGroup)
		{
			return PluginContext.Operations.TryGetChildGroupsByProductGroup(productGroup);
		}
	}
}
