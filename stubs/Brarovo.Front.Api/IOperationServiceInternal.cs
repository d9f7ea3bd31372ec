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
	/// <summary>
	/// Declares, with no bodies, an internal interface of host operations over orders, deliveries,
	/// reserves, menus and stop lists, payments, printing, kitchen orders, cash registers, users
	/// and sessions, and lookups by Guid that mostly come as Try and plain pairs. Plugin code
	/// reaches the host through Remotable callback wrappers. The Register and AddButton methods
	/// hand back an IDisposable, or a button id paired with one, as the handle for what they added.
	/// Many state-changing calls also take an ICredentials argument.
	/// </summary>
	internal interface IOperationServiceInternal
	{
		IDisposable RegisterExternalOperation([NotNull] string serviceName, [NotNull] string operationName, RemotableFunc<(byte[] request, string terminalName, int pluginModuleId, Guid clientId), byte[]> callbackWrapper);

		byte[] CallExternalOperation(int pluginModuleId, [NotNull] string serviceName, [NotNull] string operationName, byte[] rawRequest, ITerminal terminal);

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

		IDisposable RegisterPaymentSystem(RemotablePaymentProcessor wrapper, bool canProcessPaymentReturnWithoutOrder, FiscalPaymentTypeGroup fiscalPaymentTypeGroup);

		IDisposable RegisterCashRegisterFactory(RemotableCashRegisterFactory wrapper);

		IDisposable RegisterScaleFactory(RemotableScaleFactory wrapper);

		IDisposable RegisterChequeTaskProcessor(RemotableChequeTaskProcessor wrapper);

		IDisposable RegisterExternalCourierServicesProvider([NotNull] string providerId, RemotableFunc<(Guid serviceId, string serviceName)[]> callbackWrapper);

		IDisposable RegisterExternalAddressSearchProvider(RemotableFunc<string, (string city, string suburb, string street, string house, decimal latitude, decimal longitude, string postcode, (string countryKey, string regionKey, string cityKey, string streetKey))[]> callbackWrapper);

		IDisposable RegisterExternalCompanyInfoSearchProvider(RemotableFunc<string, ExternalCompanyInfo> callbackWrapper);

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

		IReadOnlyList<(int pluginModuleId, string serviceName, string operationName)> GetExternalOperations();

		ITransportSettings GetTransportSettings();

		void ExecuteContinuousOperation(RemotableAction<IOperationService> callbackWrapper);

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

		void TryEditCurrentOrder(RemotableAction<(IOrder order, IOperationService operationService, IViewManager viewManager)> callbackWrapper);

		void TryEditCurrentPaymentScreen(RemotableFunc<(IOrder order, IPaymentScreenUpdatedContext updateContext, IOperationService operationService, IViewManager viewManager), IReadOnlyCollection<(Guid id, decimal amount)>> callbackWrapper);

		void TryExecuteUiOperation(RemotableAction<IViewManager> callbackWrapper);

		Guid CreateKitchenOrder([NotNull] KitchenOrderDto kitchenOrder, [NotNull] ICredentials credentials);

		void DeleteKitchenOrderItems(IKitchenOrder kitchenOrder);

		IUser GetCurrentUser();

		IRole GetStrictAccordanceToScheduleUserRole(IUser user);

		bool CheckPermission(IUser user, string permissionCode, IRole role);

		bool CheckPermissions(IUser user, string[] permissionCodes, PermissionsCheckMode checkMode, IRole role);

		IDisposable AddButtonToPluginsMenu([NotNull] string caption, RemotableAction<(IViewManager viewManager, IReceiptPrinter receiptPrinter)> callbackWrapper);

		IDisposable AddButtonToClosedOrderScreen([NotNull] string caption, RemotableAction<(IViewManager viewManager, IOrder order, ICashRegisterInfo cashRegister)> callbackWrapper, string iconGeometry);

		IDisposable AddButtonToProductsReturnScreen([NotNull] string caption, RemotableAction<(IViewManager viewManager, Guid previousOrderId, ICashRegisterInfo cashRegister)> callbackWrapper);

		IDisposable AddButtonToOrderEditScreen([NotNull] string caption, RemotableAction<(IOrder order, IOperationService operationService, IViewManager viewManager)> callbackWrapper, string iconGeometry);

		IDisposable AddButtonToDocumentsScreen([NotNull] string caption, RemotableAction<(IDocument document, IViewManager viewManager)> callbackWrapper, string iconGeometry);

		(Guid buttonId, IDisposable remove) AddButtonToPaymentScreen([NotNull] string caption, bool isChecked, bool isEnabled, RemotableAction<(IOrder order, IOperationService operationService, IViewManager viewManager, (Guid buttonId, string caption, bool isChecked, string iconGeometry) state)> callbackWrapper, string iconGeometry);

		IDisposable AddButtonToWindowsServiceMenu([NotNull] string caption, RemotableAction<IViewManager> callbackWrapper);

		void UpdatePaymentScreenButtonState(Guid buttonId, string caption, bool? isChecked, bool? isEnabled, string iconGeometry);

		IDisposable AddStatusBarInfo([NotNull] string text, bool isError, byte rank, double widthRate);

		IDisposable RegisterCustomRoundingHandler(RemotableFunc<IOrder, decimal> callbackWrapper);

		IDisposable RegisterBeforeFormatDocumentHandler(RemotableFunc<(Guid cookingPointId, Document doc), Document> callbackWrapper);

		IDisposable RegisterAfterFormatDocumentHandler(RemotableFunc<(Guid cookingPointId, Document doc), Document> callbackWrapper);

		IProduct GetProductByBarcode(string barcode, bool includeDeleted);

		void ChangeRideExternalCourier(Guid rideId, string courierName, string courierPhone, string courierComment, ICredentials credentials);

		void ChangeRideStatus(Guid rideId, RideStatus newStatus, string statusDetails, ICredentials credentials);

		void ChangeRideExternalId(Guid rideId, string externalId);

		Ride TryGetRideByDeliveryOrderId(Guid orderId);

		IWaiterTeam TryGetWaiterTeamForUser(IUser user);

		IDisposable RegisterBuildEInvoiceOrderItemsHandler(RemotableFunc<(IOrder order, Guid? clientId, PaymentSplitMode paymentSplitMode, IReadOnlyCollection<(Guid? clientId, decimal endSum, bool preferChequeItemsWithDiscount)> splittedClientsSums, IReadOnlyCollection<VatInvoiceOrderItem> orderItems), IReadOnlyCollection<VatInvoiceOrderItem>> callbackWrapper);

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

		void ResetOrderCounter();

		IReadOnlyList<CardLoyaltyDiscount> GetCardLoyaltyDiscounts(Guid orderId);

		IReadOnlyCollection<IKitchenOrder> GetKitchenOrders(bool includeExternalData);

		IKitchenOrder TryGetKitchenOrderByOrder(IOrder baseOrder);

		IObservable<string> GetExternalNotificationSubscription(string subscriptionName);

		void InvokeExternalNotification(string subscriptionName, string notificationData);

		IReadOnlyList<string> GetAllExternalNotificationsNames();

		void AddEgaisMarkEventForCocktailsVolume((string fsrarId, string ean13Barcode, DateTime expiryDate) egaisUnsealProductData, int? volume, IUser user, IRestaurantSection section);

		void AddEventToProcessProductDatasIntoClosed(IReadOnlyList<(Guid productId, int? measureUnitId, string alcoCode, string productType, decimal productPortion)> productDatas, string fsRarId, DateTime date, IUser user, string cashRegisterNumber, string shift, string chequeNumber);

		IReadOnlyList<ITable> GetTables(bool currentGroupMode);

		IReadOnlyList<IRole> GetRoles();

		IReadOnlyList<IRestaurantSection> GetRestaurantSections();

		IReadOnlyList<ITerminalsGroup> GetTerminalsGroups();

		IReadOnlyList<IOrderType> GetOrderTypes();

		IReadOnlyList<IOrderType> GetDeletedOrderTypes();

		IReadOnlyList<IProductGroup> GetProductGroups();

		IReadOnlyList<IProductCategory> GetProductCategories();

		IReadOnlyList<IProductItemCategory> GetProductItemCategories();

		IReadOnlyList<IProductScale> GetProductScales();

		IReadOnlyList<IMeasuringUnit> GetMeasuringUnits();

		IReadOnlyList<IProductSize> GetProductSizes();

		IReadOnlyList<IProductTag> GetProductTags();

		IReadOnlyList<IProductTagGroup> GetProductTagGroups();

		IReadOnlyList<ICompoundItemTemplate> GetCompoundItemTemplates();

		IReadOnlyList<ICookingPlaceType> GetCookingPlaceTypes();

		IReadOnlyList<IPriceCategory> GetPriceCategories();

		IReadOnlyList<IDiscountType> GetDiscountTypes();

		IReadOnlyList<IDiscountCard> GetDiscountCards();

		IReadOnlyList<IProductStocksList> GetProductStocksLists();

		IReadOnlyList<IDeliveryCancelCause> GetDeliveryCancelCauses();

		IReadOnlyList<IRegion> GetRegions();

		IReadOnlyList<ICity> GetCities();

		IReadOnlyList<IMarketingSource> GetMarketingSources();

		IReadOnlyList<ISurveyItem> GetSurveyItems();

		IReadOnlyList<IPaymentType> GetPaymentTypes();

		IReadOnlyList<ITaxCategory> GetTaxCategories();

		IReadOnlyList<ICashRegisterInfo> GetCashRegisterInfos();

		IReadOnlyList<IPrintingDeviceInfo> GetPrintingDeviceInfos();

		IReadOnlyList<ICafeSession> GetCafeSessions();

		IReadOnlyList<IWaiterTeam> GetWaiterTeams();

		IReadOnlyList<IDocument> GetDocuments();

		IUser TryGetUserById(Guid id);

		IUser GetUserById(Guid id);

		IRole TryGetRoleById(Guid id);

		IRole GetRoleById(Guid id);

		ITable TryGetTableById(Guid id);

		ITable GetTableById(Guid id);

		IRestaurantSection TryGetRestaurantSectionById(Guid id);

		IRestaurantSection GetRestaurantSectionById(Guid id);

		ITerminalsGroup TryGetTerminalsGroupById(Guid id);

		ITerminalsGroup GetTerminalsGroupById(Guid id);

		ITerminal TryGetTerminalById(Guid id);

		ITerminal GetTerminalById(Guid id);

		IConception TryGetConceptionById(Guid id);

		IConception GetConceptionById(Guid id);

		IPointOfSale TryGetPointOfSaleById(Guid id);

		IPointOfSale GetPointOfSaleById(Guid id);

		IOrderType TryGetOrderTypeById(Guid id);

		IOrderType GetOrderTypeById(Guid id);

		IProduct TryGetProductById(Guid id);

		IProduct GetProductById(Guid id);

		IProductGroup TryGetProductGroupById(Guid id);

		IProductGroup GetProductGroupById(Guid id);

		IProductCategory TryGetProductCategoryById(Guid id);

		IProductCategory GetProductCategoryById(Guid id);

		IProductItemCategory TryGetProductItemCategoryById(Guid id);

		IProductItemCategory GetProductItemCategoryById(Guid id);

		IProductScale TryGetProductScaleById(Guid id);

		IProductScale GetProductScaleById(Guid id);

		IMeasuringUnit TryGetMeasuringUnitById(Guid id);

		IMeasuringUnit GetMeasuringUnitById(Guid id);

		IProductSize TryGetProductSizeById(Guid id);

		IProductSize GetProductSizeById(Guid id);

		IProductTag TryGetProductTagById(Guid id);

		IProductTag GetProductTagById(Guid id);

		IProductTagGroup TryGetProductTagGroupById(Guid id);

		IProductTagGroup GetProductTagGroupById(Guid id);

		ICompoundItemTemplate TryGetCompoundItemTemplateById(Guid id);

		ICompoundItemTemplate GetCompoundItemTemplateById(Guid id);

		IRemovalType TryGetRemovalTypeById(Guid id);

		IRemovalType GetRemovalTypeById(Guid id);

		IOrder TryGetOrderById(Guid id);

		IOrder GetOrderById(Guid id);

		IDeliveryOrder TryGetDeliveryOrderById(Guid id);

		IDeliveryOrder GetDeliveryOrderById(Guid id);

		ICookingPlaceType TryGetCookingPlaceTypeById(Guid id);

		ICookingPlaceType GetCookingPlaceTypeById(Guid id);

		IPriceCategory TryGetPriceCategoryById(Guid id);

		IPriceCategory GetPriceCategoryById(Guid id);

		IDiscountType TryGetDiscountTypeById(Guid id);

		IDiscountType GetDiscountTypeById(Guid id);

		IDiscountCard TryGetDiscountCardById(Guid id);

		IDiscountCard GetDiscountCardById(Guid id);

		IKitchenOrder TryGetKitchenOrderById(Guid id);

		IKitchenOrder GetKitchenOrderById(Guid id);

		IProductStocksList TryGetProductStocksListById(Guid id);

		IProductStocksList GetProductStocksListById(Guid id);

		IDeliveryCancelCause TryGetDeliveryCancelCauseById(Guid id);

		IDeliveryCancelCause GetDeliveryCancelCauseById(Guid id);

		IReserve TryGetReserveById(Guid id);

		IReserve GetReserveById(Guid id);

		IRegion TryGetRegionById(Guid id);

		IRegion GetRegionById(Guid id);

		ICity TryGetCityById(Guid id);

		ICity GetCityById(Guid id);

		IStreet TryGetStreetById(Guid id);

		IStreet GetStreetById(Guid id);

		IClient TryGetClientById(Guid id);

		IClient GetClientById(Guid id);

		IMarketingSource TryGetMarketingSourceById(Guid id);

		IMarketingSource GetMarketingSourceById(Guid id);

		ISurveyItem TryGetSurveyItemById(Guid id);

		ISurveyItem GetSurveyItemById(Guid id);

		IPaymentType TryGetPaymentTypeById(Guid id);

		IPaymentType GetPaymentTypeById(Guid id);

		ITaxCategory TryGetTaxCategoryById(Guid id);

		ITaxCategory GetTaxCategoryById(Guid id);

		ICashRegisterInfo TryGetCashRegisterInfoById(Guid id);

		ICashRegisterInfo GetCashRegisterInfoById(Guid id);

		IPrintingDeviceInfo TryGetPrintingDeviceInfoById(Guid id);

		IPrintingDeviceInfo GetPrintingDeviceInfoById(Guid id);

		ICafeSession TryGetCafeSessionById(Guid id);

		ICafeSession GetCafeSessionById(Guid id);

		IWaiterTeam TryGetWaiterTeamById(Guid id);

		IWaiterTeam GetWaiterTeamById(Guid id);

		IDocument TryGetDocumentById(Guid id);

		IDocument GetDocumentById(Guid id);

		ISectionSchema TryGetSectionSchemaByRestaurantSection(IRestaurantSection restaurantSection);

		IProductGroup TryGetParentByProduct(IProduct product);

		IReadOnlyList<IRestaurantSection> GetIncludedInMenuSectionsByProduct(IProduct product);

		IReadOnlyList<IRestaurantSection> TryGetIncludedInMenuSectionsByProduct(IProduct product);

		IReadOnlyList<IProductSize> GetDisabledSizesByProduct(IProduct product);

		IReadOnlyList<IProductSize> TryGetDisabledSizesByProduct(IProduct product);

		IReadOnlyList<ITemplatedModifierParams> GetTemplatedModifiersParamsByProduct(IProduct product);

		IReadOnlyList<ITemplatedModifierParams> TryGetTemplatedModifiersParamsByProduct(IProduct product);

		IProductGroup TryGetParentByProductGroup(IProductGroup productGroup);

		IReadOnlyList<IProduct> GetChildProductsByProductGroup(IProductGroup productGroup);

		IReadOnlyList<IProduct> TryGetChildProductsByProductGroup(IProductGroup productGroup);

		IReadOnlyList<IProductGroup> GetChildGroupsByProductGroup(IProductGroup productGroup);

		IReadOnlyList<IProductGroup> TryGetChildGroupsByProductGroup(IProductGroup productGroup);
	}
}
