using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config
{
    /// <summary>
    /// Settings of one terminal as read from JSON. Reference-type members other than
    /// PrintedKitchenOrders and OrderIds stay null when their key is absent, so readers must check
    /// them before use.
    /// </summary>
    public sealed class Terminal
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Уникальный код терминала
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Имя терминала
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Режим отображения терминала
        /// </summary>
        [JsonProperty("viewMode")]
        public string ViewMode { get; set; }

        /// <summary>
        /// Активен или нет терминал
        /// </summary>
        [JsonProperty("isActive")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Длфлагг отключения отображения неоплаченных заказов
        /// </summary>
        [JsonProperty("bumpUnpaidOrders")]
        public bool BumpUnpaidOrders { get; set; }

        /// <summary>
        /// OrderPredicate.CreateFrom accepts a null value here and turns it into empty filters with
        /// no next status.
        /// </summary>
        [JsonProperty("ordersPredicate")]
        public OrdersPredicate OrdersPredicate { get; set; }

        /// <summary>
        /// MainItemsPredicates and AdjacentItemsPredicates are separate lists whose
        /// ProductionPlaceCode types differ (Guid versus string).
        /// </summary>
        [JsonProperty("mainItemsPredicates")]
        public List<MainItemsPredicate> MainItemsPredicates { get; set; }

        [JsonProperty("showEmptyOrders")]
        public bool ShowEmptyOrders { get; set; }

        [JsonProperty("adjacentItemsPredicates")]
        public List<AdjacentItemsPredicate> AdjacentItemsPredicates { get; set; }

        [JsonProperty("backupTerminalCodes")]
        public List<string> BackupTerminalCodes { get; set; }

        /// <summary>
        /// Статус печати
        /// </summary>
        [JsonProperty("printingStatus")]
        public PrintingStatus PrintingStatus { get; set; }

        /// <summary>
        /// Nullable so that "no section" and "no printer" stay distinct from Guid.Empty.
        /// </summary>
        [JsonProperty("printingSection")]
        public Guid? PrintingSection { get; set; }

        [JsonProperty("printerForPrinting")]
        public Guid? PrinterForPrinting { get; set; }

        [JsonProperty("printedDeleteItems")]
        public List<Guid> PrintedDeleteItems { get; set; }

        /// <summary>
        /// Заказ можно перевести из ОЧЕРЕДь ВОРКА в ОЧЕРЕДЬ РАЗДАЧИ(и наоборот)
        /// </summary>
        [JsonProperty("changeQueueStatus")]
        public bool ChangeQueueStatus { get; set; }

        /// <summary>
        /// Отображать источник заказа
        /// </summary>
        [JsonProperty("showOrderSource")]
        public bool ShowOrderSource { get; set; }

        /// <summary>
        /// Источники для отображения
        /// </summary>
        [JsonProperty("orderSourceToShow")]
        public List<string> OrderSourceToShow { get; set; }

        /// <summary>
        /// Отображать тип заказа
        /// </summary>
        [JsonProperty("showOrderType")]
        public bool ShowOrderType { get; set; }

        /// <summary>
        /// Отображать зал заказа
        /// </summary>
        [JsonProperty("showOrderSection")]
        public bool ShowOrderSection { get; set; }

        /// <summary>
        /// Отображать тип упаковки позиций заказа
        /// </summary>
        [JsonProperty("showOrderItemPackingType")]
        public bool ShowOrderItemPackingType { get; set; }

        /// <summary>
        /// Отображать код очереди
        /// </summary>
        [JsonProperty("showQueueCode")]
        public bool ShowQueueCode { get; set; }

        /// <summary>
        /// Флаг отображения заказов с неплатежными типами оплаты на терминале
        /// </summary>
        [JsonProperty("showNonRevenuePayments")]
        public bool ShowNonRevenuePayments { get; set; }

        /// <summary>
        /// These flags read as false when their key is absent.
        /// </summary>
        [JsonProperty("showCancelledOrders")]
        public bool ShowCancelledOrders { get; set; }

        [JsonProperty("bumpAllMultiOrders")]
        public bool BumpAllMultiOrders { get; set; }

        /// <summary>
        /// TerminalMode and ViewMode are free strings; any value is accepted when read.
        /// </summary>
        [JsonProperty("terminalMode")]
        public string TerminalMode { get; set; }

        /// <summary>
        /// Список оплат по которым будут отображаться заказы
        /// </summary>
        [JsonProperty("displayOrdersByPayment")]
        public List<PaymentSettings> DisplayOrdersByPayment { get; set; }

        [JsonProperty("showTagForDishesInTheCombo")]
        public bool ShowTagForDishesInTheCombo { get; set; }

        /// <summary>
        /// Айдишники заказов, для которых уже выведен чек на кухню
        /// </summary>
        [JsonProperty("printedKitchenOrders")]
        [Obsolete]
        public Dictionary<Guid, string> PrintedKitchenOrders { get; set; } = new Dictionary<Guid, string>();

        /// <summary>
        /// Like PrintedKitchenOrders above, initialised so that a terminal read without this key,
        /// or built in code, holds an empty collection rather than null.
        /// </summary>
        [JsonProperty("order_ids")]
        public List<Guid> OrderIds { get; set; } = new List<Guid>();
    }
}
