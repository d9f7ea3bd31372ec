using System;
using System.Runtime.CompilerServices;

using Newtonsoft.Json;

using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Utils;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services {

    #region Class ExternalDataManager
    /// <summary>
    /// Реализация сервиса управления внешними данными заказов в системе.
    /// </summary>
    internal sealed class ExternalDataManager : IExternalDataManager {

        #region Constants
        /// <summary>
        /// Базовая часть ключей внешних данных плагина.
        /// </summary>
        private const string ExternalDataKeyBase = "Brarovo.Front.Api.KDSBalancePlugin";

        private readonly IPluginLogger _logger;
        private readonly IPluginContextService _pluginContextService;

        private readonly string _stateKey;
        private readonly string _dataKey;
        #endregion

        #region Constructors
        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="logger">Сервис логгирования</param>
        /// <param name="pluginContextService">Сервис контекста плагина</param>
        public ExternalDataManager(IPluginLogger logger, IPluginContextService pluginContextService) {
            CheckThat.IsNotNull(logger, nameof(logger));
            CheckThat.IsNotNull(pluginContextService, nameof(pluginContextService));
            _logger = logger;
            // State is stored under the ".States" key and data under ".Data". Notifications are
            // also sent under the data key.
            _stateKey = ExternalDataKeyBase + ".States";
            _dataKey = ExternalDataKeyBase + ".Data";
            _pluginContextService = pluginContextService;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Добавление/обновление данных состояния обработки очереди кухонного заказа.
        /// </summary>
        /// <param name="kitchenOrder">Кухонный заказ</param>
        /// <param name="data">Данные состояния обработки</param>
        public void AddOrUpdateKitchenOrderState<TData>(IKitchenOrder kitchenOrder, TData data) where TData : new() {

            // On serialization failure the value is null and already logged, so nothing is
            // written.
            string value = SerializeData(kitchenOrder, data);
            if (string.IsNullOrEmpty(value)) {
                return;
            }

            AddOrUpdateKitchenOrderState(kitchenOrder, value);
        }

        /// <summary>
        /// Добавление/обновление данных состояния обработки очереди кухонного заказа.
        /// </summary>
        /// <param name="kitchenOrder">Кухонный заказ</param>
        /// <param name="data">Данные состояния</param>
        public void AddOrUpdateKitchenOrderState(IKitchenOrder kitchenOrder, string data) {
            var item = new ExternalDataItem(data, true);
            // Each call overwrites the value under the state key.
            _pluginContextService.AddOrUpdateKitchenOrderExternalData(kitchenOrder, _stateKey, item);
        }

        /// <summary>
        /// Добавление/обновление данных обработки заказа в очереди
        /// </summary>
        /// <param name="kitchenOrder">О заказе</param>
        /// <param name="data">Данные</param>
        public void SaveKitchenOrderData<TData>(IKitchenOrder kitchenOrder, TData data) where TData : new() {

            string value = SerializeData(kitchenOrder, data);
            if (string.IsNullOrEmpty(value)) {
                return;
            }

            SaveKitchenOrderData(kitchenOrder, value);
        }

        /// <summary>
        /// Отправка данных обработки заказа в очереди через плагин-нотификатор
        /// </summary>
        /// <param name="data">Данные</param>
        public void SendKitchenOrderNotification(string data) {

            // Null or empty strings are never sent.
            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            _pluginContextService.InvokeExternalNotification(_dataKey, data);
        }


        /// <summary>
        /// Отправка данных обработки заказа в очереди через плагин-нотификатор с отловом возможной ошибки соединения.
        /// </summary>
        /// <param name="data">Данные</param>
        public bool TrySendKitchenOrderNotification(string data) {

            if (string.IsNullOrEmpty(data))
            {
                return false;
            }

            // Returns false for empty input without calling the context service.
            return _pluginContextService.TryInvokeExternalNotification(_dataKey, data);
        }

        /// <summary>
        /// Отправка данных обработки заказа в очереди через плагин-нотификатор
        /// </summary>
        /// <param name="data">Данные</param>
        public void SendKitchenOrderNotification<TData>(TData data) {

            if (data == null) {
                return;
            }

            // Unlike the Try overload, serialization errors reach the caller here.
            var dataString = JsonConvert.SerializeObject(data);
            SendKitchenOrderNotification(dataString);
        }

        /// <summary>
        /// Отправка данных обработки заказа в очереди через плагин-нотификатор с отловом возможной ошибки соединения.
        /// </summary>
        /// <param name="data">Данные</param>
        public bool TrySendKitchenOrderNotification<TData>(TData data) {

            if (data == null) {
                return false;
            }

            // Any serialization exception becomes false, so callers can ignore notification
            // failures.
            string dataString;
            try {
                dataString = JsonConvert.SerializeObject(data);
            } catch {
                return false;
            }
            return TrySendKitchenOrderNotification(dataString);
        }

        /// <summary>
        /// Добавление/обновление данных обработки заказа в очереди
        /// </summary>
        /// <param name="kitchenOrder">О заказе</param>
        /// <param name="data">Данные</param>
        public void SaveKitchenOrderData(IKitchenOrder kitchenOrder, string data) {
            var item = new ExternalDataItem(data, true);
            _pluginContextService.AddOrUpdateKitchenOrderExternalData(kitchenOrder, _dataKey, item);
        }

        /// <summary>
        /// Получение внешних данных заказов.
        /// </summary>
        /// <param name="kitchenOrderId">Идентификатор заказа</param>
        /// <param name="dataType">Тип данных<see cref="ExternalDataType.Data"/>, по умолчанию <see cref="ExternalDataType.Data"/></param>
        /// <param name="callingMethod">Имя вызывающего внешнего метода</param>
        /// <returns>Данные указанного типа для идентификатора заказа или null, если данных не найдено</returns>
        public TData GetKitchenOrderData<TData>(Guid kitchenOrderId, ExternalDataType dataType = ExternalDataType.Data, [CallerMemberName] string callingMethod = "") where TData : new() {
            string key = GetDataKey(dataType);
            var value = GetExternalDataByKey(kitchenOrderId, key, callingMethod);
            // Missing or empty data gives default(TData), which is null for reference types.
            // Unparsable JSON also gives default, after logging.
            if (string.IsNullOrEmpty(value))
            {
                return default;
            }

            return DeserializeData<TData>(value);
        }

        /// <summary>
        /// Получение внешних данных заказов.
        /// </summary>
        /// <param name="kitchenOrder">Заказ на кухне</param>
        /// <param name="dataType">Тип данных<see cref="ExternalDataType.Data"/>, по умолчанию <see cref="ExternalDataType.Data"/></param>
        /// <param name="internalOnly">Получение данных ТОЛЬКО из внутреннего состояния заказа (без DB), по умолчанию false</param>
        /// <param name="callingMethod">Имя вызывающего внешнего метода</param>
        /// <returns>Данные указанного типа для идентификатора заказа или null, если данных не найдено</returns>
        public TData GetKitchenOrderData<TData>(IKitchenOrder kitchenOrder, ExternalDataType dataType = ExternalDataType.Data, bool internalOnly = false, [CallerMemberName] string callingMethod = "") where TData : new() {
            var dataString = GetKitchenOrderDataString(kitchenOrder, dataType, internalOnly, callingMethod);
            if (string.IsNullOrEmpty(dataString))
            {
                return default;
            }

            return DeserializeData<TData>(dataString);
        }

        /// <summary>
        /// Получение внешних данных заказов.
        /// </summary>
        /// <param name="kitchenOrder">Заказ на кухне</param>
        /// <param name="dataType">Тип данных<see cref="ExternalDataType.Data"/>, по умолчанию <see cref="ExternalDataType.Data"/></param>
        /// <param name="internalOnly">Получение данных ТОЛЬКО из внутреннего состояния заказа (без DB), по умолчанию false</param>
        /// <param name="callingMethod">Имя вызывающего внешнего метода</param>
        /// <returns>Данные указанного типа для идентификатора заказа или null, если данных не найдено</returns>
        public string GetKitchenOrderDataString(IKitchenOrder kitchenOrder, ExternalDataType dataType = ExternalDataType.Data, bool internalOnly = false, [CallerMemberName] string callingMethod = "") {
            string key = GetDataKey(dataType);

            string internalData = null;
            // Смотрим, данные из API или дополнительные поля нам запрашиваются
            if (kitchenOrder.ExternalData != null && kitchenOrder.ExternalData.Count > 0) {
                internalData = GetInternalDataString(kitchenOrder, key);
            }

            // Если мы хотим получить ТОЛЬКО из шины - то всегда возвращаем то, что внутри, даже если там null
            if (internalOnly)
            {
                // internalOnly returns the local value even when it is null, with no service
                // lookup.
                return internalData;
            }

            // Если во внутреннем состоянии данных нет - запрашиваем их через API
            if (string.IsNullOrEmpty(internalData))
            {
                // When the local value is empty, the service lookup result is returned as is.
                internalData = GetExternalDataByKey(kitchenOrder, key, callingMethod);
            }

            return internalData;
        }

        /// <summary>
        /// Признак пропуска заказа в водящей колонке
        /// </summary>
        /// <param name="kitchenOrderId">Идентификатор заказа</param>
        /// <param name="callingMethod">Имя вызывающего внешнего метода</param>
        /// <returns>Признак пропуска</returns>
        public bool IsSkipCar(Guid kitchenOrderId, [CallerMemberName] string callingMethod = "") {
            // Any non-empty stored value counts as skipped, whatever its content.
            return !string.IsNullOrEmpty(GetExternalDataByKey(kitchenOrderId, "IsSkipCarKey", callingMethod));
        }

        /// <summary>
        /// Получение даты отображения заказа.
        /// </summary>
        /// <param name="kitchenOrder">Кухонный заказ</param>
        /// <param name="internalOnly">Получение данных ТОЛЬКО из внутреннего состояния заказа (без DB), по умолчанию true</param>
        /// <returns>Дата отображения заказа, если дата не определена - то null</returns>
        public DateTime? GetDateShown(IKitchenOrder kitchenOrder, bool internalOnly = true) {
            string dataString = null;

            // The local value is read first. With the default internalOnly of true, no service
            // lookup happens.
            if (kitchenOrder.ExternalData != null && kitchenOrder.ExternalData.Count > 0) {
                dataString = GetInternalDataString(kitchenOrder, "DATE_SHOWN");
            }

            if (!internalOnly && string.IsNullOrEmpty(dataString)) {
                dataString = GetExternalDataByKey(kitchenOrder, "DATE_SHOWN", string.Empty);
            }
            
            if (string.IsNullOrEmpty(dataString)) {
                return null;
            }

            // Parsed with current culture settings. An unparsable value gives null rather than
            // throwing.
            if (DateTime.TryParse(dataString, out var dateTime)) {
                return dateTime;
            }
            
            return null;
        }
        public string GetCashRegisterNumber(IKitchenOrder kitchenOrder)
        {
            // Reads through the context service directly, without checking the order's local
            // ExternalData.
            return _pluginContextService.TryGetKitchenOrderExternalDataByKey(kitchenOrder, "ORDER_CASH_NUMBER");
        }


        #endregion

        #region Private Methods
        private string SerializeData<TData>(IKitchenOrder kitchenOrder, TData data) where TData : new()
        {

            try {

                // Null data goes down the logged failure path, so callers get null rather than an
                // exception.
                if (data == null) {
                    throw new ArgumentNullException(nameof(data));
                }

                return JsonConvert.SerializeObject(data);
            } catch {
                //Ошибка сериализации переменной
                _logger.Error($"Cannot serialize external data value for kitchen order [{kitchenOrder.Id}] from type [{typeof(TData).Name}]");
                return null;
            }

        }

        private TData DeserializeData<TData>(string value) where TData : new() {
            
            try {
                return JsonConvert.DeserializeObject<TData>(value);
            } catch {
                _logger.Error("Cannot parse kitchen order's external data into type [" + typeof(TData).Name + "]: " + value);
                return default;
            }
        }

        private string GetDataKey(ExternalDataType dataType) {

            string key = null;
            // Only Data and State map to keys; any other value gives a null key.
            switch (dataType)
            {
                case ExternalDataType.Data:
                    key = _dataKey;
                    break;
                case ExternalDataType.State:
                    key = _stateKey;
                    break;
            }

            return key;
        }

        /// <summary>
        /// Получение данных из внутренних дана о заказе с ключом
        /// </summary>
        /// <param name="kitchenOrder">О заказе</param>
        /// <param name="key">Ключ данных</param>
        /// <returns>Строка с данными или null</returns>
        private string GetInternalDataString(IKitchenOrder kitchenOrder, string key) {
            if (!kitchenOrder.ExternalData.TryGetValue(key, out var value)) {
                return null;
            }

            // A key present with a null item still returns null.
            return value?.Value;
        }

        /// <summary>
        /// Получение данных из внешних данных о заказе с ключом
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="callingMethod">Имя вызывающего внешнего метода</param>
        /// <returns>Данные или null</returns>
        private string GetExternalDataByKey(Guid kitchenOrderId, string key, string callingMethod) {
            return _pluginContextService.TryGetKitchenOrderExternalDataByKey(kitchenOrderId, key);
        }

        /// <summary>
        /// Получение данных из внешних данных о заказе с ключом
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="callingMethod">Имя вызывающего внешнего метода</param>
        /// <returns>Данные или null</returns>
        private string GetExternalDataByKey(IKitchenOrder kitchenOrder, string key, string callingMethod) {
            return _pluginContextService.TryGetKitchenOrderExternalDataByKey(kitchenOrder, key);
        }
        #endregion
    }
    #endregion
}
