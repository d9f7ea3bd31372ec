/*
 * Immutable pairing of a kitchen item processing status with its display text; the internal
 * constructor restricts creation to this assembly.
 */
using System;

namespace Brarovo.Front.Api.Data.Kitchen
{
    [Serializable]
    public sealed class KitchenStatusInfo
    {
        internal KitchenStatusInfo(KitchenOrderItemProcessingStatus status, string displayText)
        {
            Status = status;
            DisplayText = displayText;
        }

        public KitchenOrderItemProcessingStatus Status { get; }
        public string DisplayText { get; }
    }
}
