// Stand-in for the Brarovo Front SDK (the host's API): generated from OperationServiceFacade's own signatures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Documents;
using Brarovo.Front.Api.Data.DataTransferObjects;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.PreliminaryOrders;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.ProductStocks;
using Brarovo.Front.Api.Data.Search;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Data.Taxes;
using Brarovo.Front.Api.Data.Users;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.OperationContexts;
using Brarovo.Front.Api.RemotingHelpers;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api
{
	public interface IOperationService
	{
		IDisposable RegisterExternalOperation<TRequest, TResponse>([NotNull] string serviceName, [NotNull] string operationName, [NotNull] Func<(TRequest request, string terminalName, int clientModuleId, Guid callerClientId), TResponse> callback, SerializationBinder binder, ISurrogateSelector surrogateSelector);

		[return: CanBeNull]
		TResponse CallExternalOperation<TRequest, TResponse>(int pluginModuleId, [NotNull] string serviceName, [NotNull] string operationName, [CanBeNull] TRequest request, ITerminal terminal, SerializationBinder binder, ISurrogateSelector surrogateSelector);

		T ExecuteContinuousOperation<T>([NotNull] Func<IOperationService, T> continuousOperation);

		bool IsOrderHasVatInvoice(Guid orderId);

		ICredentials GetDefaultCredentials();

		ICredentials AuthenticateByPin([NotNull] string pin);

		ICredentials AuthenticateByUser([NotNull] IUser user, Guid clientId);

		IUser GetUser([NotNull] ICredentials credentials);

		IReadOnlyList<IUser> GetUsers(bool fromAllDepartments);

		UserFullName GetUserFullName(IUser user);

		IReadOnlyList<IOrder> GetOrders(bool includeDeleted, bool excludeDeliveryOrders);

		IReadOnlyList<IDeliveryOrder> GetDeliveryOrders(bool includeDeleted);

		IReadOnlyList<IReserve> GetReserves();

		ChangedEntities<IOrder> GetChangedOrders(int revisionFrom, bool excludeDeliveryOrders);

		ChangedEntities<IDeliveryOrder> GetChangedDeliveryOrders(int revisionFrom);

		ChangedEntities<IKitchenOrder> GetChangedKitchenOrders(int revisionFrom);

		ChangedEntities<IReserve> GetChangedReserves(int revisionFrom);

		bool IsActiveForDeliveries([NotNull] IDiscountType discountType);

		IDeliveryTerminalWorkload CalculateDeliveryTerminalWorkload();

		IRestaurantSection GetDeliverySection();

		bool IsDeliveryActive();

		bool IsDeliveryConfirmationActive();

		void CancelNewDelivery([NotNull] IDeliveryOrder delivery, [NotNull] IDeliveryCancelCause cancelCause, [CanBeNull] string cancelComment, [NotNull] ICredentials credentials);

		void PrepareDeliveryForSending([NotNull] IDeliveryOrder delivery, [NotNull] ICredentials credentials, bool throwOnChanges);

		void SendDelivery([NotNull] IDeliveryOrder delivery, [NotNull] ICredentials credentials);

		void PrintDeliveryBill([NotNull] IDeliveryOrder delivery, [NotNull] ICredentials credentials);

		void ChangeDeliveryOpinion(Guid DeliveryId, string OpinionComment, IDictionary<Guid, int> Marks);

		Guid GetHostAgentId();

		Guid GetHostDatabaseId();

		ITerminal GetHostTerminal();

		IReadOnlyList<ITerminal> GetTerminals();

		IHostTerminalSettings GetHostTerminalSettings();

		IReadOnlyList<IPointOfSale> GetHostTerminalPointsOfSale();

		ITerminalsGroup GetHostTerminalsGroup();

		IReadOnlyList<IPointOfSale> GetTerminalsGroupPointsOfSale([NotNull] ITerminalsGroup terminalsGroup);

		IReadOnlyList<IRestaurantSection> GetTerminalsGroupRestaurantSections([NotNull] ITerminalsGroup terminalsGroup);

		IReadOnlyList<ITerminal> GetTerminalsGroupTerminals([NotNull] ITerminalsGroup terminalsGroup);

		string TryGetTerminalAddress([NotNull] ITerminal terminal);

		IRestaurant GetHostRestaurant();

		IDeliverySettings GetHostDeliverySettings();

		IFrontDeliverySettings GetFrontDeliverySettings();

		string TryGetOrderExternalDataByKey([NotNull] IOrder order, [NotNull] string key);

		IReadOnlyDictionary<string, string> GetOrderAllExternalData([NotNull] IOrder order, bool publicDataOnly);

		IReadOnlyList<IRemovalType> GetActiveRemovalTypes();

		IReadOnlyList<IDonationType> GetDonationTypesCompatibleWith([NotNull] IOrder order);

		IReadOnlyList<IProduct> GetActiveProducts();

		IReadOnlyList<IProduct> GetAllProducts();

		IReadOnlyList<ISimpleModifier> GetSimpleModifiers([NotNull] IProduct product, [CanBeNull] IPriceCategory priceCategory);

		IReadOnlyList<IGroupModifier> GetGroupModifiers([NotNull] IProduct product, [CanBeNull] IPriceCategory priceCategory);

		IReadOnlyList<ISimpleModifier> GetCommonSimpleModifiers([NotNull] ICompoundItemTemplate compoundItemTemplate, [CanBeNull] IPriceCategory priceCategory);

		IReadOnlyList<IGroupModifier> GetCommonGroupModifiers([NotNull] ICompoundItemTemplate compoundItemTemplate, [CanBeNull] IPriceCategory priceCategory);

		IReadOnlyList<ISimpleModifier> GetSplittableSimpleModifiers([NotNull] ICompoundItemTemplate compoundItemTemplate, [CanBeNull] IPriceCategory priceCategory);

		IReadOnlyList<IGroupModifier> GetSplittableGroupModifiers([NotNull] ICompoundItemTemplate compoundItemTemplate, [CanBeNull] IPriceCategory priceCategory);

		HierarchicalMenu GetHierarchicalMenu();

		IReadOnlyList<IQuickMenuPage> GetQuickMenu([NotNull] IRestaurantSection restaurantSection, DayOfWeek dayOfWeek);

		byte[] TryGetProductMenuImage([NotNull] IProduct product);

		byte[] TryGetProductGroupMenuImage([NotNull] IProductGroup productGroup);

		Dictionary<ProductAndSize, ValueTuple<decimal, DateTime?>> GetStopListProductsRemainingAmounts();

		void ClearStopList(ICredentials credentials);

		void RemoveProductFromStopList(IProduct product, IProductSize productSize, ICredentials credentials);

		void RemoveProductsFromStopList(IReadOnlyList<(IProduct product, IProductSize productSize)> productsWithSizes, ICredentials credentials);

		void SetStopListProductRemainingAmount(IProduct product, IProductSize productSize, decimal amount, ICredentials credentials);

		void SetStopListProductsRemainingAmounts(IReadOnlyList<(IProduct product, IProductSize productSize, decimal amount)> stopListItems, ICredentials credentials);

		void AddProductToStopList(IProduct product, IProductSize productSize, ICredentials credentials);

		void AddProductsToStopList(IReadOnlyList<(IProduct product, IProductSize productSize)> stopListItems, ICredentials credentials);

		bool IsStopListProductSellingRestricted(IProduct product, IProductSize productSize);

		decimal GetPrice(IProduct product, IProductSize productSize, IPriceCategory priceCategory, DateTime pricingTime);

		bool GetIncludedInMenu(IProduct product, IProductSize productSize, IRestaurantSection restaurantSection, IPriceCategory priceCategory, DateTime pricingTime);

		IReadOnlyList<IStreet> GetAllStreets();

		IReadOnlyList<IStreet> GetActiveStreets();

		IReadOnlyList<IStreet> SearchStreets([NotNull] string query, SearchType searchType, StreetFields fields, [CanBeNull] IReadOnlyList<ICity> cities);

		IReadOnlyList<IClient> SearchClients([NotNull] string query, [NotNull] ICredentials credentials, SearchType searchType, ClientFields fields);

		IReadOnlyList<IProductSize> GetProductScaleSizes([NotNull] IProductScale productScale);

		IReadOnlyList<IDeliveryOrder> GetRelatedDeliveryOrders([NotNull] IDeliveryOrder delivery);

		ISubmittedEntities SubmitChanges([NotNull] IEditSession editSession, [NotNull] ICredentials credentials);

		IEditSession CreateEditSession();

		void AddErrorMessage([NotNull] string message, [NotNull] string sender, TimeSpan? timeout);

		void AddWarningMessage([NotNull] string message, [NotNull] string sender, TimeSpan? timeout);

		void AddNotificationMessage([NotNull] string message, [NotNull] string sender, TimeSpan? timeout);

		void PrintOrderItems([NotNull] IOrder order, [NotNull] IReadOnlyList<IOrderCookingItem> orderItems, [NotNull] ICredentials credentials);

		void PrintBillCheque([NotNull] IOrder order, [NotNull] ICredentials credentials, PrinterSelectionMode printerSelectionMode);

		string BillOrder([NotNull] IOrder order, int tapeWidth, [NotNull] ICredentials credentials);

		void CancelBill([NotNull] IOrder order, [NotNull] ICredentials credentials);

		void StartCourseCooking([NotNull] IOrder order, OrderItemCourse course, [NotNull] ICredentials credentials);

		void StartProductsCooking([NotNull] IOrder order, [NotNull] IReadOnlyList<IOrderCookingItem> products, [NotNull] ICredentials credentials);

		void PrintBanquet([NotNull] IReserve banquet, [NotNull] ICredentials credentials);

		void PrintTableReservedCheque([NotNull] IReserve reserve, [NotNull] ICredentials credentials);

		void PayOrderAndPayOutOnUser([NotNull] IOrder order, bool isPaymentLocal, [NotNull] IPaymentType paymentType, decimal sum, [NotNull] ICredentials credentials, [CanBeNull] ChequeAdditionalInfo chequeAdditionalInfo);

		void PayOrder([NotNull] IOrder order, bool isPaymentLocal, [NotNull] ICredentials credentials, [CanBeNull] ChequeAdditionalInfo chequeAdditionalInfo);

		IOrder StornoOrder([NotNull] IOrder order, [NotNull] ICredentials credentials, [CanBeNull] ChequeAdditionalInfo chequeAdditionalInfo);

		IReadOnlyList<IOrder> SplitOrderBetweenCashRegisters([NotNull] IOrder order, [NotNull] ICredentials credentials);

		CheckSplitResultDto NeedToSplitOrderBeforePayment([NotNull] IOrder order);

		IReadOnlyList<IPaymentType> GetPaymentTypesToPayOutOnUser();

		bool CheckCanEditOrder([NotNull] IOrder order, [NotNull] ICredentials credentials);

		ProductsSellingRestrictions CheckStopListProductsSellingRestrictions(Dictionary<ProductAndSize, decimal> productsAndAmount, [NotNull] ICredentials credentials);

		IDisposable RegisterPaymentSystem([NotNull] IPaymentProcessor paymentProcessor, bool canProcessPaymentReturnWithoutOrder, FiscalPaymentTypeGroup fiscalPaymentTypeGroup);

		IDisposable RegisterCashRegisterFactory([NotNull] ICashRegisterFactory cashRegisterFactory);

		IDisposable RegisterScaleFactory([NotNull] IScaleFactory scaleFactory);

		IDisposable RegisterChequeTaskProcessor([NotNull] IChequeTaskProcessor chequeTaskProcessor);

		IDisposable RegisterExternalCourierServicesProvider([NotNull] string providerId, [NotNull] Func<(Guid serviceId, string serviceName)[]> getServicesCallback);

		IDisposable RegisterExternalAddressSearchProvider([NotNull] Func<string, (string city, string suburb, string street, string house, decimal latitude, decimal longitude, string postcode, (string countryKey, string regionKey, string cityKey, string streetKey))[]> getAddressesCallback);

		IDisposable RegisterExternalCompanyInfoSearchProvider([NotNull] Func<string, ExternalCompanyInfo> getCompanyInfoCallback);

		bool CanProductBePaidWithPaymentType([NotNull] IProduct product, [NotNull] IPaymentType paymentType);

		void DeleteOrder([NotNull] IOrder order, [NotNull] ICredentials credentials);

		void CancelReserve([NotNull] IReserve reserve, ReserveCancelReason reason, [NotNull] ICredentials credentials);

		IReserve TryGetReserveByExternalId(Guid externalId);

		bool IsAllCafeSessionsOpen();

		bool IsAllCafeSessionsClosed();

		bool IsMultiCashRegisterConfiguration();

		IReadOnlyList<IReadOnlyList<IOrderCookingItem>> GetOrderItemProductGroups([NotNull] IOrder order);

		IReadOnlyList<IPreliminaryOrder> GetPreliminaryOrders();

		IPreliminaryOrder GetPreliminaryOrderById(Guid id);

		IPreliminaryOrder TryGetPreliminaryOrderById(Guid id);

		IPreliminaryOrder CreatePreliminaryOrder(string number, string originName, IReadOnlyList<PreliminaryOrderItemProduct> products);

		void DeletePreliminaryOrder([NotNull] IPreliminaryOrder order);

		void ChangePreliminaryOrder([NotNull] IPreliminaryOrder order, string newNumber, string newOriginName, [NotNull] IReadOnlyList<PreliminaryOrderItemProduct> newProducts);

		void EnablePreliminaryOrdersScreen();

		IDiscountCard SearchDiscountCardByNumber([NotNull] string cardNumber);

		IDiscountCard CreateDiscountCard([NotNull] string cardNumber, [NotNull] string ownerName, [CanBeNull] IPriceCategory priceCategory, [CanBeNull] IDiscountType discountType);

		IDiscountCard UpdateDiscountCard(Guid id, [NotNull] string ownerName, [CanBeNull] IPriceCategory priceCategory, [CanBeNull] IDiscountType cardDiscountType);

		bool AddClientToOrder([NotNull] IOrder order, [NotNull] IClient client, [NotNull] ICredentials credentials);

		bool RemoveOrderClient([NotNull] IOrder order, [NotNull] IClient client, [NotNull] ICredentials credentials);

		void AddBraratroCardReferrerToOrder([NotNull] IOrder order, Guid referrerId);

		IReadOnlyList<IPaymentType> GetActivePaymentTypes([NotNull] string paymentSystemKey);

		ISelectiveDiscountItemSettings TryGetSelectiveDiscountItemSettings([NotNull] IOrder Order, [NotNull] IDiscountItem DiscountItem);

		IClient TryGetClientByPhone([NotNull] string phone, [NotNull] ICredentials credentials);

		void ProcessPrepay([NotNull] IOrder order, [NotNull] IPaymentItem paymentItem, [NotNull] ICredentials credentials, [CanBeNull] ChequeAdditionalInfo chequeAdditionalInfo, [CanBeNull] OrganizationDetailsInfo organizationDetailsInfo);

		void UnprocessPayment([NotNull] IOrder order, [NotNull] IPaymentItem paymentItem, [NotNull] ICredentials credentials, [CanBeNull] ChequeAdditionalInfo chequeAdditionalInfo, bool isReturnUnfiscalWhenCannotReturnFiscal);

		IPaymentItem AddDonation([NotNull] IOrder order, [NotNull] IDonationType donationType, [NotNull] IPaymentType paymentType, [CanBeNull] IPaymentItemAdditionalData additionalData, bool isProcessed, decimal donationSum, [NotNull] ICredentials credentials, [CanBeNull] IOrderGuestItem guest);

		void DeleteDonation([NotNull] IOrder order, [NotNull] IPaymentItem paymentItem, [NotNull] ICredentials credentials);

		void DeleteOrderAndHideItemsFromOlap([NotNull] IOrder order, [NotNull] ICredentials credentials);

		void CancelNewDeliveryAndHideItemsFromOlap([NotNull] IDeliveryOrder delivery, [NotNull] IDeliveryCancelCause cancelCause, [NotNull] ICredentials credentials);

		void OpenCafeSession([NotNull] ICredentials credentials);

		void CloseCafeSession([NotNull] ICredentials credentials);

		decimal GetHostTerminalCafeSessionCashSum([NotNull] ICafeSession cafeSession);

		IPrinterQueueRef TryGetBillPrinter([CanBeNull] IRestaurantSection section, bool checkIsConfigured);

		IPrinterQueueRef TryGetDocumentPrinter([CanBeNull] IRestaurantSection section, bool checkIsConfigured);

		IPrinterQueueRef TryGetStickerPrinter([CanBeNull] IRestaurantSection section, bool checkIsConfigured);

		IPrinterQueueRef TryGetReceiptChequePrinter(bool checkIsConfigured);

		IPrinterQueueRef GetReportPrinter();

		IPrinterQueueRef TryGetDishPrinter([CanBeNull] IRestaurantSection section, bool checkIsConfigured);

		bool Print([NotNull] IPrinterQueueRef printer, [NotNull] Document document, bool checkIsCompleted);

		bool Print([NotNull] IPrintingDeviceInfo printer, [NotNull] Document document);

		void OpenCashDrawer([NotNull] IPrinterQueueRef printer);

		Document GetReceiptMarkup([NotNull] ChequeTask chequeTask, [NotNull] CashRegisterChequeExtensions chequeExtensions, [NotNull] ICashRegisterInfo cashRegister);

		Document FormatDocumentOnPrintingDevice([CanBeNull] IPrintingDeviceInfo printingDeviceInfo, [NotNull] Document documentMarkup);

		Document GetReportMarkupById([NotNull] string reportId, [CanBeNull] ICashRegisterInfo cashRegister);

		void PrintReceiptCheque(Guid cashRegisterId, [NotNull] Document document);

		IDisposable RegisterExternalOperation([NotNull] string serviceName, [NotNull] string operationName, [NotNull] Func<(byte[] request, string terminalName, int pluginModuleId, Guid clientId), byte[]> callback);

		byte[] CallExternalOperation(int pluginModuleId, [NotNull] string serviceName, [NotNull] string operationName, [NotNull] byte[] request, ITerminal terminal);

		IReadOnlyList<(int pluginModuleId, string serviceName, string operationName)> GetExternalOperations();

		ITransportSettings GetTransportSettings();

		void ExecuteContinuousOperation([NotNull] Action<IOperationService> continuousOperation);

		ICafeSession TryGetCafeSessionByCashRegister([NotNull] ICashRegisterInfo cashRegister);

		string GetPaymentSystemKey([NotNull] IPaymentType paymentType);

		void SendHrsCardTransactionToServer(Guid orderId, string guestName, string guestId, string roomNumber);

		PastOrder GetPastOrder(Guid orderId);

		IReadOnlyCollection<PastOrder> GetPastOrders(int? orderNumber, DateTime? minCloseTime, DateTime? maxCloseTime, bool isEndOfOrderNumber);

		IReadOnlyCollection<PastOrder> GetPastOrdersBySum(decimal minPaymentSum, decimal maxPaymentSum, DateTime? minCloseTime, DateTime? maxCloseTime);

		void StornoPastOrder([NotNull] PastOrder pastOrder, [NotNull] IPaymentType paymentType, [NotNull] IRemovalType removalType, [NotNull] IRestaurantSection restaurantSection, [CanBeNull] IOrderType orderType, [NotNull] ICredentials credentials, [CanBeNull] ChequeAdditionalInfo chequeAdditionalInfo, TaxationSystem? taxationSystem, [CanBeNull] OrganizationDetailsInfo organizationDetailsInfo);

		void StornoPastOrderItems([NotNull] IReadOnlyList<PastOrderItem> items, [NotNull] IPaymentType paymentType, [NotNull] IRemovalType removalType, [NotNull] IRestaurantSection restaurantSection, [CanBeNull] IOrderType orderType, [NotNull] ICredentials credentials, [CanBeNull] ChequeAdditionalInfo chequeAdditionalInfo, TaxationSystem? taxationSystem, [CanBeNull] OrganizationDetailsInfo organizationDetailsInfo);

		IReadOnlyList<IRemovalType> GetRemovalTypesToStornoPastOrderItems();

		IReadOnlyList<IPaymentType> GetPaymentTypesToStornoPastOrderItems();

		IReadOnlyList<TaxationSystem> GetTaxationSystemsToStornoPastOrderItems();

		void StartService([NotNull] IOrder order, [NotNull] IOrderServiceItem service, [NotNull] ICredentials credentials);

		void StopService([NotNull] IOrder order, [NotNull] IOrderServiceItem service, [NotNull] ICredentials credentials);

		byte[] GetOrganizationFingerprint();

		void SetKitchenOrderProcessingStatus([NotNull] IKitchenOrder order, KitchenOrderProcessingStatus? newStatus);

		void SetKitchenOrderProcessingStatus(Guid kitchenOrderId, KitchenOrderProcessingStatus? newStatus);

		bool ChangeKitchenOrderItemsProcessingStatus([NotNull] IKitchenOrder order, [NotNull] IReadOnlyList<IKitchenOrderCookingItem> cookingItems, [NotNull] IReadOnlyList<IKitchenOrderModifierItem> separateModifiers, KitchenOrderItemProcessingStatus newStatus);

		bool ChangeKitchenOrderItemsProcessingStatus(Guid kitchenOrderId, [NotNull] IReadOnlyList<IKitchenOrderCookingItem> cookingItems, [NotNull] IReadOnlyList<IKitchenOrderModifierItem> separateModifiers, KitchenOrderItemProcessingStatus newStatus);

		IReadOnlyList<KitchenStatusInfo> GetAvailableKitchenStatuses([NotNull] IRestaurantSection restaurantSection);

		bool OpenPersonalSession([NotNull] ICredentials credentials, [CanBeNull] IRole role, [CanBeNull] IUser user);

		bool ClosePersonalSession([NotNull] ICredentials credentials, [CanBeNull] IUser user);

		IReadOnlyList<IRole> GetUserRoles([NotNull] IUser user);

		IReadOnlyList<IAllergenGroup> GetAllergenGroupsByOrderRootItem(IOrderRootItem orderRootItem);

		IReadOnlyList<IAllergenGroup> GetAllergenGroupsByProductIds(Guid[] productIds);

		void TryEditCurrentOrder([NotNull] Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> callback);

		void TryEditCurrentPaymentScreen([NotNull] Func<(IOrder order, IPaymentScreenUpdatedContext updateContext, IOperationService operationService, IViewManager viewManager), IReadOnlyCollection<(Guid id, decimal amount)>> callback);

		void TryExecuteUiOperation([NotNull] Action<IViewManager> callback);

		Guid CreateKitchenOrder([NotNull] KitchenOrderDto kitchenOrder, [NotNull] ICredentials credentials);

		void DeleteKitchenOrderItems(IKitchenOrder kitchenOrder);

		IUser GetCurrentUser();

		IRole GetStrictAccordanceToScheduleUserRole(IUser user);

		bool CheckPermission(IUser user, string permissionCode, IRole role);

		bool CheckPermissions(IUser user, string[] permissionCodes, PermissionsCheckMode checkMode, IRole role);

		IDisposable AddButtonToPluginsMenu([NotNull] string caption, [NotNull] Action<(IViewManager viewManager, IReceiptPrinter receiptPrinter)> callback);

		IDisposable AddButtonToClosedOrderScreen([NotNull] string caption, [NotNull] Action<(IViewManager viewManager, IOrder order, ICashRegisterInfo cashRegister)> callback, string iconGeometry);

		IDisposable AddButtonToProductsReturnScreen([NotNull] string caption, [NotNull] Action<(IViewManager viewManager, Guid previousOrderId, ICashRegisterInfo cashRegister)> callback);

		IDisposable AddButtonToOrderEditScreen([NotNull] string caption, [NotNull] Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> callback, string iconGeometry);

		IDisposable AddButtonToDocumentsScreen([NotNull] string caption, [NotNull] Action<(IDocument document, IViewManager viewManager)> callback, string iconGeometry);

		(Guid buttonId, IDisposable remove) AddButtonToPaymentScreen([NotNull] string caption, bool isChecked, bool isEnabled, [NotNull] Action<(IOrder order, IOperationService operationService, IViewManager viewManager, (Guid buttonId, string caption, bool isChecked, string iconGeometry) state)> callback, string iconGeometry);

		IDisposable AddButtonToWindowsServiceMenu([NotNull] string caption, [NotNull] Action<IViewManager> callback);

		void UpdatePaymentScreenButtonState(Guid buttonId, string caption, bool? isChecked, bool? isEnabled, string iconGeometry);

		IDisposable AddStatusBarInfo([NotNull] string text, bool isError, byte rank, double widthRate);

		IDisposable RegisterCustomRoundingHandler([NotNull] Func<IOrder, decimal> callback);

		IDisposable RegisterBeforeFormatDocumentHandler([NotNull] Func<(Guid cookingPointId, Document doc), Document> callback);

		IDisposable RegisterAfterFormatDocumentHandler([NotNull] Func<(Guid cookingPointId, Document doc), Document> callback);

		IProduct GetProductByBarcode(string barcode, bool includeDeleted);

		void ChangeRideExternalCourier(Guid rideId, string courierName, string courierPhone, string courierComment, ICredentials credentials);

		void ChangeRideStatus(Guid rideId, RideStatus newStatus, string statusDetails, ICredentials credentials);

		void ChangeRideExternalId(Guid rideId, string externalId);

		Ride TryGetRideByDeliveryOrderId(Guid orderId);

		IWaiterTeam TryGetWaiterTeamForUser(IUser user);

		IDisposable RegisterBuildEInvoiceOrderItemsHandler([NotNull] Func<(IOrder order, Guid? clientId, PaymentSplitMode paymentSplitMode, IReadOnlyCollection<(Guid? clientId, decimal endSum, bool preferChequeItemsWithDiscount)> splittedClientsSums, IReadOnlyCollection<VatInvoiceOrderItem> orderItems), IReadOnlyCollection<VatInvoiceOrderItem>> callback);

		void AddOrUpdateKitchenOrderExternalData([NotNull] IKitchenOrder order, [NotNull] string key, [NotNull] ExternalDataItem externalDataItem);

		void AddOrUpdateKitchenOrderExternalData(Guid kitchenOrderId, [NotNull] string key, [NotNull] ExternalDataItem externalDataItem);

		void DeleteKitchenOrderExternalData([NotNull] IKitchenOrder order, [NotNull] string key);

		string TryGetKitchenOrderExternalDataByKey([NotNull] IKitchenOrder order, [NotNull] string key);

		string TryGetKitchenOrderExternalDataByKey(Guid kitchenOrderId, [NotNull] string key);

		void AddOrUpdateKitchenOrderItemExternalData([NotNull] IKitchenOrder order, Guid baseOrderItemId, [NotNull] string key, [NotNull] ExternalDataItem externalDataItem);

		void DeleteKitchenOrderItemExternalData([NotNull] IKitchenOrder order, Guid baseOrderItemId, [NotNull] string key);

		string TryGetKitchenOrderItemExternalDataByKey([NotNull] IKitchenOrder order, Guid baseOrderItemId, [NotNull] string key);

		IReadOnlyDictionary<string, string> GetKitchenOrderItemAllExternalData([NotNull] IKitchenOrder order, Guid baseOrderItemId, bool publicDataOnly);

		IReadOnlyDictionary<string, string> GetKitchenOrderAllExternalData([NotNull] IKitchenOrder order, bool publicDataOnly);

		void ChangeGroupMainTerminal([NotNull] ITerminal newTerminal, [NotNull] ICredentials credentials);

		void AddOrUpdateCustomData([NotNull] string key, [NotNull] string value);

		bool TryRemoveCustomData([NotNull] string key);

		string TryGetCustomData([NotNull] string key);

		void ClearCustomData();

		IDictionary<string, string> GetAllCustomData();

		IReadOnlyList<IRestaurantSection> GetHostTerminalRestaurantSections();

		Dictionary<IAdditionalCurrency, decimal> GetCurrencyRates(DateTime? date);

		Dictionary<IAdditionalCurrency, decimal> GetCurrencyRatesForOrder([NotNull] IOrder order);

		PostResult OpenCashRegisterSession(ICashRegisterInfo cashRegister, [NotNull] ICredentials credentials);

		PostResult DoZReport(ICashRegisterInfo cashRegister, bool printCashRegisterTape, [NotNull] ICredentials credentials);

		void CashRegisterOpenDrawer(ICashRegisterInfo cashRegister, bool ignoreSuspending, [NotNull] ICredentials credentials);

		bool CashRegisterDrawerIsOpened([NotNull] ICashRegisterInfo cashRegister, [NotNull] ICredentials credentials);

		PostResult GetCashRegisterData(ICashRegisterInfo cashRegister, [NotNull] ICredentials credentials);

		CashRegisterStatus GetCashRegisterStatus(ICashRegisterInfo cashRegister, [NotNull] IReadOnlyList<CashRegisterStatusField> statusFields, [NotNull] ICredentials credentials);

		QueryInfoResult GetQueryInfo(ICashRegisterInfo cashRegister, [NotNull] ICredentials credentials);

		DirectIoResult CashRegisterDirectIO(ICashRegisterInfo cashRegister, [NotNull] CommandExecute command, [NotNull] ICredentials credentials);

		AutosearchDeviceSettingsResult AutosearchSettings(ICashRegisterInfo cashRegister, [NotNull] ICredentials credentials);

		FiscalTagsResult GetDocumentFiscalTags(ICashRegisterInfo cashRegister, [NotNull] GetFiscalTagsTask task, [NotNull] ICredentials credentials);

		ConfigureDeviceSettingsResult ConfigureSettings(ICashRegisterInfo cashRegister, [NotNull] List<DeviceSetting> settings, [NotNull] ICredentials credentials);

		void CashRegisterStart(ICashRegisterInfo cashRegister, [NotNull] ICredentials credentials);

		void CashRegisterStop(ICashRegisterInfo cashRegister, [NotNull] ICredentials credentials);

		CheckFfd12MarkingResult CheckFfd12Marking(ICashRegisterInfo cashRegister, [NotNull] ChequeSale chequeSale, [NotNull] ICredentials credentials);

		IPointOfSale TryGetPointOfSaleByCookingPlaceType(ICookingPlaceType cookingPlaceType);

		PrinterDriverParameters GetPrinterDriverParameters(IPrintingDeviceInfo printer);

		bool IsConnectedToMainTerminal();

		void ComplexAddOrUpdateKitchenOrderAndItemsExternalData(IKitchenOrder order, IDictionary<string, ExternalDataItem> orderExternalData, IDictionary<IKitchenOrderCookingItem, IDictionary<string, ExternalDataItem>> itemsExternalData);

		void ComplexDeleteKitchenOrderAndItemsExternalData(IKitchenOrder order, HashSet<string> orderExternalDataKeys, IDictionary<IKitchenOrderCookingItem, HashSet<string>> itemsExternalDataKeys);

		void PrintCashMemoCheque([NotNull] PastOrder pastOrder, [CanBeNull] IPrintingDeviceInfo printer, [NotNull] ICredentials credentials);

		Document GetCashMemoMarkup([NotNull] PastOrder pastOrder, [CanBeNull] IPrintingDeviceInfo printingDeviceInfo);

		/// <summary>
		/// Сбрасывает счётчик заказов
		/// </summary>
		void ResetOrderCounter();

		/// <summary>
		/// Получает информацию о картах лояльности плагина, примененных к заказу
		/// </summary>
		IReadOnlyList<CardLoyaltyDiscount> GetCardLoyaltyDiscounts(Guid orderId);

		/// <summary>
		/// Получить все кухонные заказы из базы данных фронта
		/// </summary>
		/// <param name="includeExternalData">Включить в выборку внешние данные <see cref="IKitchenOrder.GetAllExternalData"/></param>
		/// <remarks>Может быть ресурсоёмкой операцией</remarks>
		IReadOnlyCollection<IKitchenOrder> GetKitchenOrders(bool includeExternalData);

		/// <summary>
		/// Попробовать получить кухонный заказ привязанный к базовому заказу
		/// </summary>
		IKitchenOrder TryGetKitchenOrderByOrder(IOrder baseOrder);

		/// <summary>
		/// Подписаться на получение произвольного вида уведомления
		/// </summary>
		IObservable<string> GetExternalNotificationSubscription(string subscriptionName);

		/// <summary>
		/// Вызвать уведомление
		/// </summary>
		void InvokeExternalNotification(string subscriptionName, string notificationData);

		/// <summary>
		/// Получить все имена используемых плагинами уведомлений
		/// </summary>
		IReadOnlyList<string> GetAllExternalNotificationsNames();

		/// <summary>
		/// Добавить событие о вскрытии акцизного товара (подтоптывание)
		/// </summary>
		void AddEgaisMarkEventForCocktailsVolume((string fsrarId, string ean13Barcode, DateTime expiryDate) egaisUnsealProductData, int? volume, IUser user, IRestaurantSection section);

		/// <summary>
		/// Добавить событие расхода продукции для ЕГАИС
		/// </summary>
		void AddEventToProcessProductDatasIntoClosed(IReadOnlyList<(Guid productId, int? measureUnitId, string alcoCode, string productType, decimal productPortion)> productDatas, string fsRarId, DateTime date, IUser user, string cashRegisterNumber, string shift, string chequeNumber);

		/// <summary>
		/// Получить все столы
		/// </summary>
		/// <param name="currentGroupMode">учитывать ли подключение к основному терминалу. false - всех столов терминала, true -c учетом подключения (get all tables)</param>
		/// <returns>Все столы</returns>
		IReadOnlyList<ITable> GetTables(bool currentGroupMode);

		/// <summary>
		/// Получить все роли
		/// </summary>
		/// <returns>все роли</returns>
		IReadOnlyList<IRole> GetRoles();

		/// <summary>
		/// Получить все секции ресторана фронта
		/// </summary>
		IReadOnlyList<IRestaurantSection> GetRestaurantSections();

		/// <summary>
		/// Получить все группы терминалов
		/// </summary>
		/// <returns>Все группы терминалов</returns>
		IReadOnlyList<ITerminalsGroup> GetTerminalsGroups();

		/// <summary>
		/// Получить все типы заказов
		/// </summary>
		IReadOnlyList<IOrderType> GetOrderTypes();

		/// <summary>
		/// Получить все удаленные типы заказов
		/// </summary>
		IReadOnlyList<IOrderType> GetDeletedOrderTypes();

		/// <summary>
		/// Получить все группы товаров фронта
		/// </summary>
		IReadOnlyList<IProductGroup> GetProductGroups();

		/// <summary>
		/// Получить все категории блюд фронта
		/// </summary>
		IReadOnlyList<IProductCategory> GetProductCategories();

		/// <summary>
		/// Получить все категории позиций фронта
		/// </summary>
		IReadOnlyList<IProductItemCategory> GetProductItemCategories();

		/// <summary>
		/// Получить все шкалы весов фронта
		/// </summary>
		IReadOnlyList<IProductScale> GetProductScales();

		/// <summary>
		/// Получить все единицы измерения фронта
		/// </summary>
		IReadOnlyList<IMeasuringUnit> GetMeasuringUnits();

		/// <summary>
		/// Получить все размеры фронта
		/// </summary>
		IReadOnlyList<IProductSize> GetProductSizes();

		/// <summary>
		/// Получить все теги фронта
		/// </summary>
		IReadOnlyList<IProductTag> GetProductTags();

		/// <summary>
		/// Получить все группы тегов фронта
		/// </summary>
		IReadOnlyList<IProductTagGroup> GetProductTagGroups();

		/// <summary>
		/// Получить все составные позиции фронта
		/// </summary>
		IReadOnlyList<ICompoundItemTemplate> GetCompoundItemTemplates();

		/// <summary>
		/// Получить все типы мест приготовления фронта
		/// </summary>
		IReadOnlyList<ICookingPlaceType> GetCookingPlaceTypes();

		/// <summary>
		/// Получить все ценовые категории фронта
		/// </summary>
		IReadOnlyList<IPriceCategory> GetPriceCategories();

		/// <summary>
		/// Получить все типы скидок фронта
		/// </summary>
		IReadOnlyList<IDiscountType> GetDiscountTypes();

		/// <summary>
		/// Получить все дисконтные карты фронта
		/// </summary>
		IReadOnlyList<IDiscountCard> GetDiscountCards();

		/// <summary>
		/// Получить все списки складских запасов
		/// </summary>
		IReadOnlyList<IProductStocksList> GetProductStocksLists();

		/// <summary>
		/// Получить все причины отмены доставки
		/// </summary>
		IReadOnlyList<IDeliveryCancelCause> GetDeliveryCancelCauses();

		/// <summary>
		/// Получить все регионы
		/// </summary>
		IReadOnlyList<IRegion> GetRegions();

		/// <summary>
		/// Получить все города
		/// </summary>
		IReadOnlyList<ICity> GetCities();

		/// <summary>
		/// Получить все источники продаж
		/// </summary>
		IReadOnlyList<IMarketingSource> GetMarketingSources();

		/// <summary>
		/// Получить все пункты анкетирования
		/// </summary>
		IReadOnlyList<ISurveyItem> GetSurveyItems();

		/// <summary>
		/// Получить все типы оплаты
		/// </summary>
		IReadOnlyList<IPaymentType> GetPaymentTypes();

		/// <summary>
		/// Получить все категории налогов
		/// </summary>
		IReadOnlyList<ITaxCategory> GetTaxCategories();

		/// <summary>
		/// Получить все кассы
		/// </summary>
		IReadOnlyList<ICashRegisterInfo> GetCashRegisterInfos();

		/// <summary>
		/// Получить все печатающие устройства
		/// </summary>
		IReadOnlyList<IPrintingDeviceInfo> GetPrintingDeviceInfos();

		/// <summary>
		/// Получить все кассовые смены
		/// </summary>
		IReadOnlyList<ICafeSession> GetCafeSessions();

		/// <summary>
		/// Получить все команды официантов
		/// </summary>
		IReadOnlyList<IWaiterTeam> GetWaiterTeams();

		/// <summary>
		/// Получить все документы
		/// </summary>
		IReadOnlyList<IDocument> GetDocuments();

		/// <summary>
		/// Попробовать получить пользователя по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Пользователь или null если пользователь не найден</returns>
		IUser TryGetUserById(Guid id);

		/// <summary>
		/// Получить пользователя по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Пользователь</returns>
		/// <exception cref="KeyNotFoundException">Если пользователь не найден</exception>
		IUser GetUserById(Guid id);

		/// <summary>
		/// Попробовать получить роль по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Роль или null если роль не найдена</returns>
		IRole TryGetRoleById(Guid id);

		/// <summary>
		/// Получить роль по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Роль</returns>
		/// <exception cref="KeyNotFoundException">Если роль не найдена</exception>
		IRole GetRoleById(Guid id);

		/// <summary>
		/// Попробовать получить стол по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Стол или null, если стол не найден</returns>
		ITable TryGetTableById(Guid id);

		/// <summary>
		/// Получить стол по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Стол</returns>
		/// <exception cref="KeyNotFoundException">Если стол не найден</exception>
		ITable GetTableById(Guid id);

		/// <summary>
		/// Попробовать получить секцию ресторана фронта по идентификатору
		/// </summary>
		IRestaurantSection TryGetRestaurantSectionById(Guid id);

		/// <summary>
		/// Получить секцию ресторана фронта по идентификатору
		/// </summary>
		IRestaurantSection GetRestaurantSectionById(Guid id);

		/// <summary>
		/// Попробовать получить группу терминалов по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Группа терминалов или null, если группа терминалов не найдена</returns>
		ITerminalsGroup TryGetTerminalsGroupById(Guid id);

		/// <summary>
		/// Получить группу терминалов по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Группа терминалов</returns>
		/// <exception cref="KeyNotFoundException">Если группа терминалов не найдена</exception>
		ITerminalsGroup GetTerminalsGroupById(Guid id);

		/// <summary>
		/// Попробовать получить терминал по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Терминал или null, если терминал не найден</returns>
		ITerminal TryGetTerminalById(Guid id);

		/// <summary>
		/// Получить терминал по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Терминал</returns>
		/// <exception cref="KeyNotFoundException">Если терминал не найден</exception>
		ITerminal GetTerminalById(Guid id);

		/// <summary>
		/// Попробовать получить концепцию по идентификатору
		/// </summary>
		IConception TryGetConceptionById(Guid id);

		/// <summary>
		/// Получить концепцию по идентификатору
		/// </summary>
		IConception GetConceptionById(Guid id);

		/// <summary>
		/// Попробовать получить торговую точку по идентификатору
		/// </summary>
		IPointOfSale TryGetPointOfSaleById(Guid id);

		/// <summary>
		/// Получить торговую точку по идентификатору
		/// </summary>
		IPointOfSale GetPointOfSaleById(Guid id);

		/// <summary>
		/// Попробовать получить тип заказа по идентификатору
		/// </summary>
		IOrderType TryGetOrderTypeById(Guid id);

		/// <summary>
		/// Получить тип заказа по идентификатору
		/// </summary>
		IOrderType GetOrderTypeById(Guid id);

		/// <summary>
		/// Попробовать получить товар фронта по идентификатору
		/// </summary>
		IProduct TryGetProductById(Guid id);

		/// <summary>
		/// Получить товар фронта по идентификатору
		/// </summary>
		IProduct GetProductById(Guid id);

		/// <summary>
		/// Попробовать получить группу товаров фронта по идентификатору
		/// </summary>
		IProductGroup TryGetProductGroupById(Guid id);

		/// <summary>
		/// Получить группу товаров фронта по идентификатору
		/// </summary>
		IProductGroup GetProductGroupById(Guid id);

		/// <summary>
		/// Попробовать получить категорию блюд фронта по идентификатору
		/// </summary>
		IProductCategory TryGetProductCategoryById(Guid id);

		/// <summary>
		/// Получить категорию блюд фронта по идентификатору
		/// </summary>
		IProductCategory GetProductCategoryById(Guid id);

		/// <summary>
		/// Попробовать получить категорию позиций фронта по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Категория позиции (null если не найдена)</returns>
		IProductItemCategory TryGetProductItemCategoryById(Guid id);

		/// <summary>
		/// Получить категорию позиций фронта по идентификатору
		/// </summary>
		IProductItemCategory GetProductItemCategoryById(Guid id);

		/// <summary>
		/// Попробовать получить шкалу весов фронта по идентификатору
		/// </summary>
		IProductScale TryGetProductScaleById(Guid id);

		/// <summary>
		/// Получить шкалу весов фронта по идентификатору
		/// </summary>
		IProductScale GetProductScaleById(Guid id);

		/// <summary>
		/// Попробовать получить единицу измерения фронта по идентификатору
		/// </summary>
		IMeasuringUnit TryGetMeasuringUnitById(Guid id);

		/// <summary>
		/// Получить единицу измерения фронта по идентификатору
		/// </summary>
		IMeasuringUnit GetMeasuringUnitById(Guid id);

		/// <summary>
		/// Попробовать получить размера фронта по идентификатору
		/// </summary>
		IProductSize TryGetProductSizeById(Guid id);

		/// <summary>
		/// Получить размера фронта по идентификатору
		/// </summary>
		IProductSize GetProductSizeById(Guid id);

		/// <summary>
		/// Попробовать получить тег фронта по идентификатору
		/// </summary>
		IProductTag TryGetProductTagById(Guid id);

		/// <summary>
		/// Получить тег фронта по идентификатору
		/// </summary>
		IProductTag GetProductTagById(Guid id);

		/// <summary>
		/// Попробовать получить группу тегов фронта по идентификатору
		/// </summary>
		IProductTagGroup TryGetProductTagGroupById(Guid id);

		/// <summary>
		/// Получить группу тегов фронта по идентификатору
		/// </summary>
		IProductTagGroup GetProductTagGroupById(Guid id);

		/// <summary>
		/// Получить шаблон составной позиции фронта по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор шаблона состоавной позиции</param>
		/// <returns>Схемы составных позиций</returns>
		ICompoundItemTemplate TryGetCompoundItemTemplateById(Guid id);

		/// <summary>
		/// Получить шаблон составной позиции фронта по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор шаблона состоавной позиции</param>
		/// <returns>Схемы составных позиций</returns>
		ICompoundItemTemplate GetCompoundItemTemplateById(Guid id);

		/// <summary>
		/// Попробовать получить тип удаления фронта по идентификатору
		/// </summary>
		IRemovalType TryGetRemovalTypeById(Guid id);

		/// <summary>
		/// Получить тип удаления фронта по идентификатору
		/// </summary>
		IRemovalType GetRemovalTypeById(Guid id);

		/// <summary>
		/// Попробовать получить активный заказ фронта по идентификатору
		/// </summary>
		IOrder TryGetOrderById(Guid id);

		/// <summary>
		/// Получить активный заказ фронта по идентификатору
		/// </summary>
		IOrder GetOrderById(Guid id);

		/// <summary>
		/// Попробовать получить активную доставку фронта по идентификатору
		/// </summary>
		IDeliveryOrder TryGetDeliveryOrderById(Guid id);

		/// <summary>
		/// Получить активную доставку фронта по идентификатору
		/// </summary>
		IDeliveryOrder GetDeliveryOrderById(Guid id);

		/// <summary>
		/// Попробовать получить тип места приготовления по идентификатору
		/// </summary>
		ICookingPlaceType TryGetCookingPlaceTypeById(Guid id);

		/// <summary>
		/// Получить тип места приготовления по идентификатору
		/// </summary>
		ICookingPlaceType GetCookingPlaceTypeById(Guid id);

		/// <summary>
		/// Попробовать получить ценовую категорию по идентификатору
		/// </summary>
		IPriceCategory TryGetPriceCategoryById(Guid id);

		/// <summary>
		/// Получить ценовую категорию по идентификатору
		/// </summary>
		IPriceCategory GetPriceCategoryById(Guid id);

		/// <summary>
		/// Попробовать получить тип скидки по идентификатору
		/// </summary>
		IDiscountType TryGetDiscountTypeById(Guid id);

		/// <summary>
		/// Получить тип скидки по идентификатору
		/// </summary>
		IDiscountType GetDiscountTypeById(Guid id);

		/// <summary>
		/// Попробовать получить дисконтную карту по идентификатору
		/// </summary>
		IDiscountCard TryGetDiscountCardById(Guid id);

		/// <summary>
		/// Получить дисконтную карту по идентификатору
		/// </summary>
		IDiscountCard GetDiscountCardById(Guid id);

		/// <summary>
		/// Попробовать получить кухонный заказ по идентификатору
		/// </summary>
		IKitchenOrder TryGetKitchenOrderById(Guid id);

		/// <summary>
		/// Получить кухонный заказ по идентификатору
		/// </summary>
		IKitchenOrder GetKitchenOrderById(Guid id);

		/// <summary>
		/// Попробовать получить список складских запасов по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Список складских запасов или null, если список не найден</returns>
		IProductStocksList TryGetProductStocksListById(Guid id);

		/// <summary>
		/// Получить список складских запасов по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Список складских запасов</returns>
		/// <exception cref="KeyNotFoundException">Если список не найден</exception>
		IProductStocksList GetProductStocksListById(Guid id);

		/// <summary>
		/// Попробовать получить причину отмены доставки по идентификатору
		/// </summary>
		IDeliveryCancelCause TryGetDeliveryCancelCauseById(Guid id);

		/// <summary>
		/// Получить причину отмены доставки по идентификатору
		/// </summary>
		IDeliveryCancelCause GetDeliveryCancelCauseById(Guid id);

		/// <summary>
		/// Попробовать получить активную бронь по идентификатору
		/// </summary>
		IReserve TryGetReserveById(Guid id);

		/// <summary>
		/// Получить активную бронь по идентификатору
		/// </summary>
		IReserve GetReserveById(Guid id);

		/// <summary>
		/// Попробовать получить регион по идентификатору
		/// </summary>
		IRegion TryGetRegionById(Guid id);

		/// <summary>
		/// Получить регион по идентификатору
		/// </summary>
		IRegion GetRegionById(Guid id);

		/// <summary>
		/// Попробовать получить города по идентификатору
		/// </summary>
		ICity TryGetCityById(Guid id);

		/// <summary>
		/// Получить город по идентификатору
		/// </summary>
		ICity GetCityById(Guid id);

		/// <summary>
		/// Попробовать получить улицу по идентификатору
		/// </summary>
		IStreet TryGetStreetById(Guid id);

		/// <summary>
		/// Получить улицу по идентификатору
		/// </summary>
		IStreet GetStreetById(Guid id);

		/// <summary>
		/// Попробовать получить клиента по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Клиент или null, если клиент не найден</returns>
		IClient TryGetClientById(Guid id);

		/// <summary>
		/// Получить клиента по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Клиент </returns>
		/// <exception cref="KeyNotFoundException">Если клиент не найден</exception>
		IClient GetClientById(Guid id);

		/// <summary>
		/// Попробовать получить источник продаж по идентификатору
		/// </summary>
		IMarketingSource TryGetMarketingSourceById(Guid id);

		/// <summary>
		/// Получить источник продаж по идентификатору
		/// </summary>
		IMarketingSource GetMarketingSourceById(Guid id);

		/// <summary>
		/// Попробовать получить пункт анкетирования по идентификатору
		/// </summary>
		ISurveyItem TryGetSurveyItemById(Guid id);

		/// <summary>
		/// Получить пункт анкетирования по идентификатору
		/// </summary>
		ISurveyItem GetSurveyItemById(Guid id);

		/// <summary>
		/// Попробовать получить тип оплаты по идентификатору
		/// </summary>
		IPaymentType TryGetPaymentTypeById(Guid id);

		/// <summary>
		/// Получить тип оплаты по идентификатору
		/// </summary>
		IPaymentType GetPaymentTypeById(Guid id);

		/// <summary>
		/// Попробовать получить категорию налогов по идентификатору
		/// </summary>
		ITaxCategory TryGetTaxCategoryById(Guid id);

		/// <summary>
		/// Получить категорию налогов по идентификатору
		/// </summary>
		ITaxCategory GetTaxCategoryById(Guid id);

		/// <summary>
		/// Попробовать получить кассу по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Касса или null, если касса не найдена</returns>
		ICashRegisterInfo TryGetCashRegisterInfoById(Guid id);

		/// <summary>
		/// Получить кассу по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Касса </returns>
		/// <exception cref="KeyNotFoundException">Если касса не найдена</exception>
		ICashRegisterInfo GetCashRegisterInfoById(Guid id);

		/// <summary>
		/// Попробовать получить печатающее устройство по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Печатающее устройство или null, если печатающее устройство не найдено</returns>
		IPrintingDeviceInfo TryGetPrintingDeviceInfoById(Guid id);

		/// <summary>
		/// Получить печатающее устройство по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>печатающее устройство</returns>
		/// <exception cref="KeyNotFoundException">Если печатающее устройство не найдено</exception>
		IPrintingDeviceInfo GetPrintingDeviceInfoById(Guid id);

		/// <summary>
		/// Попробовать получить кассовую смену по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Кассовую смену или null, если кассовая смена не найдена</returns>
		ICafeSession TryGetCafeSessionById(Guid id);

		/// <summary>
		/// Получить кассовую смену по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>кассовую смену</returns>
		/// <exception cref="KeyNotFoundException">Если кассовая смена не найдена</exception>
		ICafeSession GetCafeSessionById(Guid id);

		/// <summary>
		/// Попробовать получить команду официантов по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>команду официантов или null, если команда официантов не найдена</returns>
		IWaiterTeam TryGetWaiterTeamById(Guid id);

		/// <summary>
		/// Получить команду официантов по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>команду официантов</returns>
		/// <exception cref="KeyNotFoundException">Если команда официантов не найдена</exception>
		IWaiterTeam GetWaiterTeamById(Guid id);

		/// <summary>
		/// Попробовать получить документ по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>документ или null, если документ не найден</returns>
		IDocument TryGetDocumentById(Guid id);

		/// <summary>
		/// Получить документ по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>документ</returns>
		/// <exception cref="KeyNotFoundException">Если документ не найден</exception>
		IDocument GetDocumentById(Guid id);

		/// <summary>
		/// Попробовать получить схему отображения секции ресторана по секции
		/// </summary>
		ISectionSchema TryGetSectionSchemaByRestaurantSection(IRestaurantSection restaurantSection);

		/// <summary>
		/// Попробовать получить родительскую группу для товара
		/// </summary>
		IProductGroup TryGetParentByProduct(IProduct product);

		/// <summary>
		/// Получить секции, для которых данный товар включен в меню
		/// </summary>
		/// <returns>все секции данного товара</returns>
		/// <exception cref="KeyNotFoundException">Если товар не найден</exception>
		IReadOnlyList<IRestaurantSection> GetIncludedInMenuSectionsByProduct(IProduct product);

		/// <summary>
		/// Попробовать получить секции, для которых данный товар включен в меню
		/// </summary>
		/// <param name="product">Товар</param>
		/// <returns>Все секции данного товара или null, если товар не найден</returns>
		IReadOnlyList<IRestaurantSection> TryGetIncludedInMenuSectionsByProduct(IProduct product);

		/// <summary>
		/// Получить размеры, которые были отключены для товара
		/// </summary>
		/// <param name="product">Товар</param>
		/// <returns>Все отключёные размеры для товара</returns>
		/// <exception cref="KeyNotFoundException">Если товар не найден</exception>
		IReadOnlyList<IProductSize> GetDisabledSizesByProduct(IProduct product);

		/// <summary>
		/// Попробовать получить размеры, которые были отключены для товара
		/// </summary>
		/// <param name="product">Товар</param>
		/// <returns>Все отключёные размеры для товара или null, если товар не найден</returns>
		IReadOnlyList<IProductSize> TryGetDisabledSizesByProduct(IProduct product);

		/// <summary>
		/// Получить модификаторы (шаблонные) товара фронта
		/// </summary>
		/// <param name="product">Товар</param>
		/// <returns>Все модификаторы товара фронта</returns>
		/// <exception cref="KeyNotFoundException">Если товар не найден</exception>
		IReadOnlyList<ITemplatedModifierParams> GetTemplatedModifiersParamsByProduct(IProduct product);

		/// <summary>
		/// Попробовать получить модификаторы (шаблонные) товара фронта
		/// </summary>
		/// <param name="product">Товар</param>
		/// <returns>Все модификаторы товара товара фронта или null, если товар не найден</returns>
		IReadOnlyList<ITemplatedModifierParams> TryGetTemplatedModifiersParamsByProduct(IProduct product);

		/// <summary>
		/// Попробовать получить родительскую группу для группы товаров
		/// </summary>
		IProductGroup TryGetParentByProductGroup(IProductGroup productGroup);

		/// <summary>
		/// Получить все товары группы товаров
		/// </summary>
		/// <returns>Все товары данной группы товаров</returns>
		/// <exception cref="KeyNotFoundException">Если группа товаров не найдена</exception>
		IReadOnlyList<IProduct> GetChildProductsByProductGroup(IProductGroup productGroup);

		/// <summary>
		/// Попробовать получить все товары группы товаров
		/// </summary>
		/// <param name="productGroup">Группа товаров</param>
		/// <returns>Все товары данной группы товаров или null, если группа товаров не найдена</returns>
		IReadOnlyList<IProduct> TryGetChildProductsByProductGroup(IProductGroup productGroup);

		/// <summary>
		/// Получить все группы товаров группы товаров
		/// </summary>
		/// <returns>Все группы товаров данной группы товаров фронта</returns>
		/// <exception cref="KeyNotFoundException">Если группа товаров не найдена</exception>
		IReadOnlyList<IProductGroup> GetChildGroupsByProductGroup(IProductGroup productGroup);

		/// <summary>
		/// Попробовать получить все группы товаров группы товаров
		/// </summary>
		/// <param name="productGroup">Группа товаров</param>
		/// <returns>Все группы товаров данной группы товаров или null, если группа товаров не найдена</returns>
		IReadOnlyList<IProductGroup> TryGetChildGroupsByProductGroup(IProductGroup productGroup);
	}
}
