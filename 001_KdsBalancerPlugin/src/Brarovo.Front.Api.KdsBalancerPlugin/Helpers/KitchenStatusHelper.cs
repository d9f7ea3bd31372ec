/*
 * Translates between kitchen status code strings and the enum values used for order items and for
 * whole orders. Item mappings keep four separate cooking stages, while the order-level mappings
 * recognise only COOKING_4 as Cooking. Methods that turn a string into an enum return null for any
 * unknown code, so callers must handle unrecognised statuses. Methods that turn an enum into a
 * string or processing status fall back to an empty string or Queued instead.
 */
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Helpers
{
    internal static class KitchenStatusHelper
    {
        private const string QueuedStatusName = "QUEUED";
        private const string ReadyForCookingStatusName = "READY_FOR_COOKING";
        private const string CookingStatusNameBase = "COOKING_";
        private const string Cooking1StatusNameBase = "COOKING_1";
        private const string Cooking2StatusNameBase = "COOKING_2";
        private const string Cooking3StatusNameBase = "COOKING_3";
        private const string Cooking4StatusNameBase = "COOKING_4";
        private const string CompletedStatusName = "COMPLETED";
        private const string ServedStatusName = "SERVED";

        /// <summary>
        /// Matching is exact and case-sensitive. Both QUEUED and READY_FOR_COOKING become Queued,
        /// so the item status cannot tell these two codes apart.
        /// </summary>
        public static KitchenOrderItemProcessingStatus? GetPreparationItemStatusCode(string preparationStatusCode)
        {
            return preparationStatusCode switch
            {
                QueuedStatusName => KitchenOrderItemProcessingStatus.Queued,
                ReadyForCookingStatusName => KitchenOrderItemProcessingStatus.Queued,
                Cooking1StatusNameBase => KitchenOrderItemProcessingStatus.Cooking1,
                Cooking2StatusNameBase => KitchenOrderItemProcessingStatus.Cooking2,
                Cooking3StatusNameBase => KitchenOrderItemProcessingStatus.Cooking3,
                Cooking4StatusNameBase => KitchenOrderItemProcessingStatus.Cooking4,
                CompletedStatusName => KitchenOrderItemProcessingStatus.Complete,
                ServedStatusName => KitchenOrderItemProcessingStatus.Served,
                _ => null
            };
        }

        /// <summary>
        /// Returns the integer value of KitchenOrderState. COOKING_1 to COOKING_3 give null here,
        /// because only COOKING_4 is treated as the order cooking.
        /// </summary>
        public static int? GetPreparationOrderStatusCode(string preparationStatusCode)
        {
            return preparationStatusCode switch
            {
                QueuedStatusName => (int) KitchenOrderState.Queued,
                ReadyForCookingStatusName => (int) KitchenOrderState.ReadyForCooking,
                Cooking4StatusNameBase => (int) KitchenOrderState.Cooking,
                CompletedStatusName => (int) KitchenOrderState.Completed,
                ServedStatusName => (int) KitchenOrderState.Served,
                _ => null
            };
        }

        /// <summary>
        /// For the five listed states this reverses ConvertToKitchenOrderState. For example,
        /// Cooking gives "COOKING_4", which converts back to Cooking.
        /// </summary>
        public static string GetOrderStatusName(KitchenOrderState orderState)
        {
            return orderState switch
            {
                KitchenOrderState.Queued => QueuedStatusName,
                KitchenOrderState.ReadyForCooking => ReadyForCookingStatusName,
                KitchenOrderState.Cooking => Cooking4StatusNameBase,
                KitchenOrderState.Completed => CompletedStatusName,
                KitchenOrderState.Served => ServedStatusName,
                _ => string.Empty
            };
        }

        /// <summary>
        /// ReadyForCooking and any state not listed both collapse to Queued, and Cooking maps to
        /// the fourth cooking stage.
        /// </summary>
        public static KitchenOrderProcessingStatus GetKitchenOrderProcessingStatus(
            KitchenOrderState orderState)
        {
            return orderState switch
            {
                KitchenOrderState.Queued => KitchenOrderProcessingStatus.Queued,
                KitchenOrderState.ReadyForCooking => KitchenOrderProcessingStatus.Queued,
                KitchenOrderState.Cooking => KitchenOrderProcessingStatus.Cooking4,
                KitchenOrderState.Completed => KitchenOrderProcessingStatus.Complete,
                KitchenOrderState.Served => KitchenOrderProcessingStatus.Served,
                _ => KitchenOrderProcessingStatus.Queued
            };
        }

        /// <summary>
        /// Same string table as GetPreparationOrderStatusCode, but it returns the enum itself
        /// instead of its integer value.
        /// </summary>
        public static KitchenOrderState? ConvertToKitchenOrderState(string statusCode)
        {
            return statusCode switch
            {
                QueuedStatusName => KitchenOrderState.Queued,
                ReadyForCookingStatusName => KitchenOrderState.ReadyForCooking,
                Cooking4StatusNameBase => KitchenOrderState.Cooking,
                CompletedStatusName => KitchenOrderState.Completed,
                ServedStatusName => KitchenOrderState.Served,
                _ => null
            };
        }
    }
}
