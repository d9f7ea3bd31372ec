/*
 * Adds an extension on restaurant sections that asks the plugin context's operations for that
 * section's schema.
 */
using Brarovo.Front.Api.Attributes.JetBrains;

namespace Brarovo.Front.Api.Data.Organization.Sections
{
  public static class RestaurantSectionExtensions
  {
    [CanBeNull]
    public static ISectionSchema TryGetSectionSchema([NotNull] this IRestaurantSection restaurantSection) =>
      PluginContext.Operations.TryGetSectionSchemaByRestaurantSection(restaurantSection);
  }
}
