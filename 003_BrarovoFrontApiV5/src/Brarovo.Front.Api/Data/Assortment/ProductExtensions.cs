using System.Collections.Generic;
using System.IO;

using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Api.Data.Assortment
{
    /// <summary>
    /// Thin wrappers that forward to PluginContext.Operations. Get variants are annotated never
    /// null, and TryGet variants may return null.
    /// </summary>
    public static class ProductExtensions
    {
        /// <summary>
        /// Возвращает картинку продукта
        /// </summary>
        [CanBeNull]
        [PublicAPI]
        public static System.Drawing.Bitmap TryGetProductMenuBitmap([NotNull] this IProduct product)
        {
            // Returns null when the product has no menu image.
            return CreateBitmap(product.TryGetProductMenuImage());
        }

        /// <summary>
        /// Возвращает картинку продукта
        /// </summary>
        [CanBeNull]
        [PublicAPI]
        public static System.Drawing.Bitmap TryGetProductGroupMenuBitmap([NotNull] this IProductGroup productGroup)
        {
            return CreateBitmap(productGroup.TryGetProductGroupMenuImage());
        }

        [CanBeNull]
        private static System.Drawing.Bitmap CreateBitmap([CanBeNull] byte[] source)
        {
            // A null source yields null rather than an empty bitmap. The stream is left undisposed
            // because a GDI+ Bitmap built from a stream needs that stream for its whole lifetime.
            // Bytes that are not a valid image make the Bitmap constructor throw.
            return source == null ? null : new System.Drawing.Bitmap(new MemoryStream(source));
        }

        /// <summary>
        /// Возвращает родительскую группу продукции
        /// </summary>
        /// <param name="product">Объект, который представляет продукцию</param>
        [CanBeNull]
        public static IProductGroup TryGetParent([NotNull] this IProduct product)
        {
            // Returns null when the host reports no parent group for the product.
            return PluginContext.Operations.TryGetParentByProduct(product);
        }

        /// <summary>
        /// Возвращает секции, в которые включен продукт; не вернет null
        /// </summary>
        [NotNull]
        public static IReadOnlyList<IRestaurantSection> GetIncludedInMenuSections([NotNull] this IProduct product)
        {
            // Pick this variant when the caller relies on a non-null list. Use the TryGet variant
            // below when null must be handled.
            return PluginContext.Operations.GetIncludedInMenuSectionsByProduct(product);
        }

        /// <summary>
        /// Возвращает секции, в которые включен продукт; может вернуть null
        /// </summary>
        [CanBeNull]
        public static IReadOnlyList<IRestaurantSection> TryGetIncludedInMenuSections([NotNull] this IProduct product)
        {
            return PluginContext.Operations.TryGetIncludedInMenuSectionsByProduct(product);
        }

        /// <summary>
        /// Возвращает отключенные типы для продукта; не вернет null
        /// </summary>
        [NotNull]
        public static IReadOnlyList<IProductSize> GetDisabledSizes([NotNull] this IProduct product)
        {
            return PluginContext.Operations.GetDisabledSizesByProduct(product);
        }

        /// <summary>
        /// Возвращает отключенные типы для продукта; может вернуть null
        /// </summary>
        [CanBeNull]
        public static IReadOnlyList<IProductSize> TryGetDisabledSizes([NotNull] this IProduct product)
        {
            return PluginContext.Operations.TryGetDisabledSizesByProduct(product);
        }

        /// <summary>
        /// Возвращает параметры шаблонных модификаторов для продукта; не вернет null
        /// </summary>
        [NotNull]
        public static IReadOnlyList<ITemplatedModifierParams> GetTemplatedModifiersParams([NotNull] this IProduct product)
        {
            return PluginContext.Operations.GetTemplatedModifiersParamsByProduct(product);
        }

        /// <summary>
        /// Возвращает параметры шаблонных модификаторов для продукта; может вернуть null
        /// </summary>
        [CanBeNull]
        public static IReadOnlyList<ITemplatedModifierParams> TryGetTemplatedModifiersParams([NotNull] this IProduct product)
        {
            return PluginContext.Operations.TryGetTemplatedModifiersParamsByProduct(product);
        }
    }
}
