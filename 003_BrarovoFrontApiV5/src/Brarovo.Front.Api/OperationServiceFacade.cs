/*
 * Exposes the internal operation service through the public IOperationService interface, and most
 * members simply pass their arguments in the same order to the same-named method on the wrapped
 * svc and return its result unchanged. Delegates and plugin objects supplied by callers are first
 * wrapped in remotable objects, and only the wrapper reaches svc. For lasting registrations the
 * handle from svc and the wrapper are bundled in a DisposableSubscription, so one Dispose
 * withdraws the registration and then disposes the wrapper. One-shot callbacks instead dispose
 * their wrapper in a using block once the svc call returns. The generic external-operation pair
 * turns typed requests and replies into byte arrays with BinaryFormatter, uses an empty array to
 * mean null or default, and by default reads back only the single expected type through
 * ExpectedTypeBinder.
 */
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
	/// Реализует интерфейс <see cref="IOperationService"/>
	/// </summary>
	[Serializable]
	internal sealed class OperationServiceFacade : IOperationService
	{
		/// <summary>
		/// The one collaborator that every IOperationService member here reaches, either directly
		/// or, for the generic ExecuteContinuousOperation, through another member. It is readonly
		/// and set once by the constructor, which rejects null, so members call it without a check
		/// of their own.
		/// </summary>
		[NotNull]
		private readonly IOperationServiceInternal svc;

		/// <summary>
		/// The facade holds no state besides svc, so two facades over the same service act the same
		/// way.
		/// </summary>
		public OperationServiceFacade([NotNull] IOperationServiceInternal service)
		{
			// The check runs before the field is assigned, so no facade can exist with a null svc.
			// The [NotNull] attribute alone enforces nothing at run time.
			if (service == null) throw new ArgumentNullException("service");
			svc = service;
		}

		/// <summary>
		/// Registers a typed handler even though svc only deals in byte arrays: the lambda below
		/// decodes each incoming request, runs callback and encodes its reply. The tuple given to
		/// callback is rebuilt by position from the raw tuple, so pluginModuleId becomes
		/// clientModuleId and clientId becomes callerClientId. binder and surrogateSelector may
		/// both be null; the serializer setup shows what a null means for each.
		/// </summary>
		IDisposable IOperationService.RegisterExternalOperation<TRequest, TResponse>([NotNull] string serviceName, [NotNull] string operationName,
			[NotNull] Func<(TRequest request, string terminalName, int clientModuleId, Guid callerClientId), TResponse> callback,
			SerializationBinder binder, ISurrogateSelector surrogateSelector)
		{
			// The converting lambda itself is what gets wrapped. svc therefore sees the same
			// delegate shape as the raw RegisterExternalOperation overload further down, and typed
			// and raw handlers are registered with svc in one way. The wrapper is also handed to
			// DisposableSubscription, so it is disposed together with the registration.
			var callbackWrapper = new RemotableFunc<(byte[] request, string terminalName, int pluginModuleId, Guid clientId), byte[]>(
				(args) =>
				{
					// A fresh formatter is built on every invocation from the captured binder and
					// surrogateSelector. With no binder given, ExpectedTypeBinder accepts only the
					// full name of TRequest, so a request whose serialized graph names any other
					// type fails with SerializationException before callback runs. The same
					// formatter later writes the reply. The binder only overrides BindToType,
					// which is used when reading, so it does not limit what is written.
					// CrossProcess is the context state that surrogates see.
					var serializer = new BinaryFormatter(surrogateSelector, new StreamingContext(StreamingContextStates.CrossProcess)) { Binder = binder ?? new ExpectedTypeBinder(typeof(TRequest)) };
					// An empty array means the sender had no request; the generic
					// CallExternalOperation sends one when its request is null. callback then
					// receives default(TRequest): null for reference types and a zero-filled value
					// for structs.
					TRequest request = default(TRequest);
					// A non-empty payload is read as one serialized TRequest graph. Any bytes
					// after the first object's end are not examined.
					if (args.request.Length != 0)
					{
						// The cast can throw InvalidCastException only when a caller-supplied
						// binder lets in a root object of another type. The default binder refuses
						// such a stream earlier, during Deserialize.
						using (var ms = new MemoryStream(args.request))
							request = (TRequest)serializer.Deserialize(ms);
					}
					
					// callback runs synchronously inside the wrapper call. An exception it throws
					// leaves this lambda unhandled and is not turned into an empty reply.
					var response = callback((request, args.terminalName, args.pluginModuleId, args.clientId));
					
					// A null reply is sent as a zero-length array, which the generic
					// CallExternalOperation reads back as default(TResponse). A TResponse that is
					// a non-nullable struct never compares equal to null, so it is always
					// serialized, even when it holds its default value.
					if (response == null)
					{
						return Array.Empty<byte>();
					}
					else
					{
						// The whole object graph reachable from response is written. Each type in
						// it must be serializable or handled by surrogateSelector, otherwise
						// SerializationException escapes to whatever invoked the wrapper.
						using (var ms = new MemoryStream())
						{
							serializer.Serialize(ms, response);
							// ToArray returns only the bytes written, not the stream's unused
							// capacity, so the receiver's Length test sees the exact payload size.
							return ms.ToArray();
						}
					}
				});
			// svc keys the registration by serviceName and operationName. This facade does not
			// look for an earlier registration of the same pair, so a repeat registration is
			// handled entirely by svc.
			var res = svc.RegisterExternalOperation(serviceName, operationName, callbackWrapper);
			// The caller gets back only the bundle: disposing it first releases svc's handle and
			// then disposes callbackWrapper, after which the typed callback is no longer reached
			// through it.
			return new DisposableSubscription(res, callbackWrapper);
		}

		/// <summary>
		/// The typed counterpart of the raw CallExternalOperation: it encodes request, has svc
		/// route it to the handler registered under pluginModuleId, serviceName and operationName,
		/// and decodes the reply. Because both typed sides use BinaryFormatter and the empty-array
		/// rule, it pairs with the generic RegisterExternalOperation. A handler registered through
		/// the raw overload must return bytes this formatter can read.
		/// </summary>
		[return: CanBeNull]
		TResponse IOperationService.CallExternalOperation<TRequest, TResponse>(Int32 pluginModuleId, [NotNull] string serviceName,
			[NotNull] string operationName, [CanBeNull] TRequest request, ITerminal terminal,
			SerializationBinder binder, ISurrogateSelector surrogateSelector)
		{
			// Here the default binder guards the reply: on read, only the full name of TResponse
			// is accepted. For example, if TResponse is a class Answer and the handler returns a
			// subclass of it, the stream names the subclass and BindToType throws. The binder does
			// not affect how request is written.
			var serializer = new BinaryFormatter(surrogateSelector, new StreamingContext(StreamingContextStates.CrossProcess)) { Binder = binder ?? new ExpectedTypeBinder(typeof(TResponse)) };
			// Starts empty, so a null request goes out as zero bytes, which the generic handler
			// turns back into default(TRequest).
			var rawRequest = Array.Empty<byte>();
			// A request of a non-nullable struct type never equals null, so even a value such as 0
			// is serialized rather than sent as an empty array.
			if (request != null)
			{
				using (var ms = new MemoryStream())
				{
					// Serialization failures, such as a type in the graph that is not
					// serializable, throw here, before svc is ever called.
					serializer.Serialize(ms, request);
					rawRequest = ms.ToArray();
				}
			}

			// terminal is passed on without any check. The routing by pluginModuleId, serviceName
			// and operationName happens in svc.
			var rawResponse = svc.CallExternalOperation(pluginModuleId, serviceName, operationName, rawRequest, terminal);

			// Zero bytes means the handler's reply was null. The caller then gets
			// default(TResponse), which for a struct is its zero value, so a struct-typed caller
			// cannot tell an empty reply from a real default value.
			if (rawResponse.Length == 0)
				return default(TResponse);
			// The cast fails with InvalidCastException only when a caller-supplied binder admits a
			// root object of some other type.
			using (var ms = new MemoryStream(rawResponse))
				return (TResponse)serializer.Deserialize(ms);
		}

		/// <summary>
		/// Builds the value-returning form on top of the Action overload: the lambda stores the
		/// function's return value in the captured local result. The cast to the interface is
		/// needed because both overloads are explicit implementations, which cannot be called on
		/// this directly.
		/// </summary>
		T IOperationService.ExecuteContinuousOperation<T>([NotNull] Func<IOperationService, T> continuousOperation)
		{
			// If svc never invokes the action, the method returns default(T). If svc invokes it
			// more than once, the value from the last run is kept.
			var result = default(T);
			((IOperationService) this).ExecuteContinuousOperation(operations => { result = continuousOperation(operations); });
			// Read after the Action overload has returned and disposed its wrapper. A value
			// assigned after that point would not be seen by this caller.
			return result;
		}

		/// <summary>
		/// Like most members below, this passes its arguments in order to the same-named svc method
		/// and returns the result unchanged. This class adds no argument checks, caching or
		/// conversion, so [NotNull] annotations on these members are not enforced here.
		/// </summary>
		bool IOperationService.IsOrderHasVatInvoice(Guid orderId) =>
			svc.IsOrderHasVatInvoice(orderId);

		ICredentials IOperationService.GetDefaultCredentials() =>
			svc.GetDefaultCredentials();

		/// <summary>
		/// pin reaches svc exactly as given: there is no trimming and no empty-string test in this
		/// class.
		/// </summary>
		ICredentials IOperationService.AuthenticateByPin([NotNull] string pin) =>
			svc.AuthenticateByPin(pin);

		/// <summary>
		/// clientId is passed on as given, and Guid.Empty gets no special handling in this class.
		/// </summary>
		ICredentials IOperationService.AuthenticateByUser([NotNull] IUser user, Guid clientId) =>
			svc.AuthenticateByUser(user, clientId);

		IUser IOperationService.GetUser([NotNull] ICredentials credentials) =>
			svc.GetUser(credentials);

		/// <summary>
		/// fromAllDepartments is the only selector; the list comes back as svc built it.
		/// </summary>
		IReadOnlyList<IUser> IOperationService.GetUsers(bool fromAllDepartments) =>
			svc.GetUsers(fromAllDepartments);

		UserFullName IOperationService.GetUserFullName(IUser user) =>
			svc.GetUserFullName(user);

		/// <summary>
		/// Both flags go to svc unchanged, and any combination, for example includeDeleted true
		/// with excludeDeliveryOrders true, is interpreted there.
		/// </summary>
		IReadOnlyList<IOrder> IOperationService.GetOrders(bool includeDeleted, bool excludeDeliveryOrders) =>
			svc.GetOrders(includeDeleted, excludeDeliveryOrders);

		IReadOnlyList<IDeliveryOrder> IOperationService.GetDeliveryOrders(bool includeDeleted) =>
			svc.GetDeliveryOrders(includeDeleted);

		IReadOnlyList<IReserve> IOperationService.GetReserves() =>
			svc.GetReserves();

		/// <summary>
		/// revisionFrom is passed on without a range check, so a negative or very large revision
		/// reaches svc as given. The same holds for the three GetChanged* members that follow.
		/// </summary>
		ChangedEntities<IOrder> IOperationService.GetChangedOrders(int revisionFrom, bool excludeDeliveryOrders) =>
			svc.GetChangedOrders(revisionFrom, excludeDeliveryOrders);

		ChangedEntities<IDeliveryOrder> IOperationService.GetChangedDeliveryOrders(int revisionFrom) =>
			svc.GetChangedDeliveryOrders(revisionFrom);

		ChangedEntities<IKitchenOrder> IOperationService.GetChangedKitchenOrders(int revisionFrom) =>
			svc.GetChangedKitchenOrders(revisionFrom);

		ChangedEntities<IReserve> IOperationService.GetChangedReserves(int revisionFrom) =>
			svc.GetChangedReserves(revisionFrom);

		bool IOperationService.IsActiveForDeliveries([NotNull] IDiscountType discountType) =>
			svc.IsActiveForDeliveries(discountType);

		/// <summary>
		/// Takes no arguments, so whatever the workload is measured against is chosen inside svc.
		/// </summary>
		IDeliveryTerminalWorkload IOperationService.CalculateDeliveryTerminalWorkload() =>
			svc.CalculateDeliveryTerminalWorkload();

		IRestaurantSection IOperationService.GetDeliverySection() =>
			svc.GetDeliverySection();

		bool IOperationService.IsDeliveryActive() =>
			svc.IsDeliveryActive();

		bool IOperationService.IsDeliveryConfirmationActive() =>
			svc.IsDeliveryConfirmationActive();

		/// <summary>
		/// cancelComment is the only parameter marked [CanBeNull]. The others are marked [NotNull]
		/// but, as elsewhere in this class, are not checked before the call goes to svc.
		/// </summary>
		void IOperationService.CancelNewDelivery([NotNull] IDeliveryOrder delivery, [NotNull] IDeliveryCancelCause cancelCause,
			[CanBeNull] string cancelComment, [NotNull] ICredentials credentials) =>
			svc.CancelNewDelivery(delivery, cancelCause, cancelComment, credentials);

		/// <summary>
		/// throwOnChanges is passed on as a plain flag, and this facade does not act on it.
		/// </summary>
		void IOperationService.PrepareDeliveryForSending([NotNull] IDeliveryOrder delivery, [NotNull] ICredentials credentials, bool throwOnChanges) =>
			svc.PrepareDeliveryForSending(delivery, credentials, throwOnChanges);

		void IOperationService.SendDelivery([NotNull] IDeliveryOrder delivery, [NotNull] ICredentials credentials) =>
			svc.SendDelivery(delivery, credentials);

		void IOperationService.PrintDeliveryBill([NotNull] IDeliveryOrder delivery, [NotNull] ICredentials credentials) =>
			svc.PrintDeliveryBill(delivery, credentials);

		/// <summary>
		/// OpinionComment and Marks are passed on without checks on the comment text or the
		/// dictionary's keys and values.
		/// </summary>
		void IOperationService.ChangeDeliveryOpinion(Guid DeliveryId, string OpinionComment, IDictionary<Guid, int> Marks) =>
			svc.ChangeDeliveryOpinion(DeliveryId, OpinionComment, Marks);

		Guid IOperationService.GetHostAgentId() =>
			svc.GetHostAgentId();

		Guid IOperationService.GetHostDatabaseId() =>
			svc.GetHostDatabaseId();

		/// <summary>
		/// The host terminal is asked of svc on every call; this class keeps no copy of it.
		/// </summary>
		ITerminal IOperationService.GetHostTerminal() =>
			svc.GetHostTerminal();

		IReadOnlyList<ITerminal> IOperationService.GetTerminals() =>
			svc.GetTerminals();

		IHostTerminalSettings IOperationService.GetHostTerminalSettings() =>
			svc.GetHostTerminalSettings();

		IReadOnlyList<IPointOfSale> IOperationService.GetHostTerminalPointsOfSale() =>
			svc.GetHostTerminalPointsOfSale();

		ITerminalsGroup IOperationService.GetHostTerminalsGroup() =>
			svc.GetHostTerminalsGroup();

		/// <summary>
		/// The three GetTerminalsGroup* members below take the group object itself rather than an
		/// id. A group from any source is passed through unverified.
		/// </summary>
		IReadOnlyList<IPointOfSale> IOperationService.GetTerminalsGroupPointsOfSale([NotNull] ITerminalsGroup terminalsGroup) =>
			svc.GetTerminalsGroupPointsOfSale(terminalsGroup);

		IReadOnlyList<IRestaurantSection> IOperationService.GetTerminalsGroupRestaurantSections([NotNull] ITerminalsGroup terminalsGroup) =>
			svc.GetTerminalsGroupRestaurantSections(terminalsGroup);

		IReadOnlyList<ITerminal> IOperationService.GetTerminalsGroupTerminals([NotNull] ITerminalsGroup terminalsGroup) =>
			svc.GetTerminalsGroupTerminals(terminalsGroup);

		/// <summary>
		/// terminal is passed on unchecked, and any miss is reported by svc's return value.
		/// </summary>
		string IOperationService.TryGetTerminalAddress([NotNull] ITerminal terminal) =>
			svc.TryGetTerminalAddress(terminal);

		IRestaurant IOperationService.GetHostRestaurant() =>
			svc.GetHostRestaurant();

		IDeliverySettings IOperationService.GetHostDeliverySettings() =>
			svc.GetHostDeliverySettings();

		IFrontDeliverySettings IOperationService.GetFrontDeliverySettings() =>
			svc.GetFrontDeliverySettings();

		/// <summary>
		/// order and key are both marked [NotNull] but not checked here; key is matched by svc.
		/// </summary>
		string IOperationService.TryGetOrderExternalDataByKey([NotNull] IOrder order, [NotNull] string key) =>
			svc.TryGetOrderExternalDataByKey(order, key);

		/// <summary>
		/// publicDataOnly is passed on unchanged; any filtering it asks for is done in svc.
		/// </summary>
		IReadOnlyDictionary<string, string> IOperationService.GetOrderAllExternalData([NotNull] IOrder order, bool publicDataOnly) =>
			svc.GetOrderAllExternalData(order, publicDataOnly);

		IReadOnlyList<IRemovalType> IOperationService.GetActiveRemovalTypes() =>
			svc.GetActiveRemovalTypes();

		/// <summary>
		/// The compatibility test against order is made entirely by svc.
		/// </summary>
		IReadOnlyList<IDonationType> IOperationService.GetDonationTypesCompatibleWith([NotNull] IOrder order) =>
			svc.GetDonationTypesCompatibleWith(order);

		/// <summary>
		/// GetActiveProducts and GetAllProducts are separate svc calls, and neither list is derived
		/// from the other in this class.
		/// </summary>
		IReadOnlyList<IProduct> IOperationService.GetActiveProducts() =>
			svc.GetActiveProducts();

		IReadOnlyList<IProduct> IOperationService.GetAllProducts() =>
			svc.GetAllProducts();

		/// <summary>
		/// priceCategory may be null, as its annotation says, and is passed on as null. The six
		/// modifier lookups here share this shape, differing only in whether they take a product or
		/// a compound item template.
		/// </summary>
		IReadOnlyList<ISimpleModifier> IOperationService.GetSimpleModifiers([NotNull] IProduct product, [CanBeNull] IPriceCategory priceCategory) =>
			svc.GetSimpleModifiers(product, priceCategory);

		IReadOnlyList<IGroupModifier> IOperationService.GetGroupModifiers([NotNull] IProduct product, [CanBeNull] IPriceCategory priceCategory) =>
			svc.GetGroupModifiers(product, priceCategory);

		IReadOnlyList<ISimpleModifier> IOperationService.GetCommonSimpleModifiers([NotNull] ICompoundItemTemplate compoundItemTemplate, [CanBeNull] IPriceCategory priceCategory) =>
			svc.GetCommonSimpleModifiers(compoundItemTemplate, priceCategory);

		IReadOnlyList<IGroupModifier> IOperationService.GetCommonGroupModifiers([NotNull] ICompoundItemTemplate compoundItemTemplate, [CanBeNull] IPriceCategory priceCategory) =>
			svc.GetCommonGroupModifiers(compoundItemTemplate, priceCategory);

		IReadOnlyList<ISimpleModifier> IOperationService.GetSplittableSimpleModifiers([NotNull] ICompoundItemTemplate compoundItemTemplate, [CanBeNull] IPriceCategory priceCategory) =>
			svc.GetSplittableSimpleModifiers(compoundItemTemplate, priceCategory);

		IReadOnlyList<IGroupModifier> IOperationService.GetSplittableGroupModifiers([NotNull] ICompoundItemTemplate compoundItemTemplate, [CanBeNull] IPriceCategory priceCategory) =>
			svc.GetSplittableGroupModifiers(compoundItemTemplate, priceCategory);

		/// <summary>
		/// Returns the menu structure svc builds, with no change made here.
		/// </summary>
		HierarchicalMenu IOperationService.GetHierarchicalMenu() =>
			svc.GetHierarchicalMenu();

		/// <summary>
		/// dayOfWeek is an explicit argument, so the caller picks the day; nothing here derives it
		/// from the current date.
		/// </summary>
		IReadOnlyList<IQuickMenuPage> IOperationService.GetQuickMenu([NotNull] IRestaurantSection restaurantSection, DayOfWeek dayOfWeek) =>
			svc.GetQuickMenu(restaurantSection, dayOfWeek);

		/// <summary>
		/// Returns svc's byte array as is; this class neither decodes nor validates the image data.
		/// </summary>
		byte[] IOperationService.TryGetProductMenuImage([NotNull] IProduct product) =>
			svc.TryGetProductMenuImage(product);

		byte[] IOperationService.TryGetProductGroupMenuImage([NotNull] IProductGroup productGroup) =>
			svc.TryGetProductGroupMenuImage(productGroup);

		/// <summary>
		/// Each entry maps a product and size to a pair of a decimal and a nullable DateTime, and
		/// the dictionary is returned exactly as svc built it.
		/// </summary>
		Dictionary<ProductAndSize, ValueTuple<decimal, DateTime?>> IOperationService.GetStopListProductsRemainingAmounts() =>
			svc.GetStopListProductsRemainingAmounts();

		/// <summary>
		/// The only input is credentials; which entries are cleared is left to svc.
		/// </summary>
		void IOperationService.ClearStopList(ICredentials credentials) =>
			svc.ClearStopList(credentials);

		/// <summary>
		/// productSize is not annotated here and is passed on as given, null included.
		/// </summary>
		void IOperationService.RemoveProductFromStopList(IProduct product, IProductSize productSize, ICredentials credentials) =>
			svc.RemoveProductFromStopList(product, productSize, credentials);

		/// <summary>
		/// The batch form of RemoveProductFromStopList: the whole list goes to svc in one call
		/// instead of one call per item.
		/// </summary>
		void IOperationService.RemoveProductsFromStopList(IReadOnlyList<(IProduct product, IProductSize productSize)> productsWithSizes, ICredentials credentials) =>
			svc.RemoveProductsFromStopList(productsWithSizes, credentials);

		/// <summary>
		/// amount is passed on without sign or scale checks, so, for example, 0 or -1 reaches svc
		/// unchanged.
		/// </summary>
		void IOperationService.SetStopListProductRemainingAmount(IProduct product, IProductSize productSize, decimal amount, ICredentials credentials) =>
			svc.SetStopListProductRemainingAmount(product, productSize, amount, credentials);

		/// <summary>
		/// The batch form of SetStopListProductRemainingAmount: each tuple carries its own amount,
		/// and the list goes to svc in one call.
		/// </summary>
		void IOperationService.SetStopListProductsRemainingAmounts(IReadOnlyList<(IProduct product, IProductSize productSize, decimal amount)> stopListItems, ICredentials credentials) =>
			svc.SetStopListProductsRemainingAmounts(stopListItems, credentials);

		void IOperationService.AddProductToStopList(IProduct product, IProductSize productSize, ICredentials credentials) =>
			svc.AddProductToStopList(product, productSize, credentials);

		/// <summary>
		/// The batch form of AddProductToStopList, with the same one-call shape as the other batch
		/// stop-list members.
		/// </summary>
		void IOperationService.AddProductsToStopList(IReadOnlyList<(IProduct product, IProductSize productSize)> stopListItems, ICredentials credentials) =>
			svc.AddProductsToStopList(stopListItems, credentials);

		/// <summary>
		/// Returns svc's bool as is; this facade keeps no stop-list state of its own to consult.
		/// </summary>
		bool IOperationService.IsStopListProductSellingRestricted(IProduct product, IProductSize productSize) =>
			svc.IsStopListProductSellingRestricted(product, productSize);

		/// <summary>
		/// pricingTime is passed on as given, including its DateTimeKind; no conversion to local
		/// time or UTC happens here.
		/// </summary>
		decimal IOperationService.GetPrice(IProduct product, IProductSize productSize, IPriceCategory priceCategory, DateTime pricingTime) =>
			svc.GetPrice(product, productSize, priceCategory, pricingTime);

		/// <summary>
		/// Takes the same product, size, category and time as GetPrice plus a restaurant section,
		/// and all five go to svc unchanged.
		/// </summary>
		bool IOperationService.GetIncludedInMenu(IProduct product, IProductSize productSize, IRestaurantSection restaurantSection, IPriceCategory priceCategory, DateTime pricingTime) =>
			svc.GetIncludedInMenu(product, productSize, restaurantSection, priceCategory, pricingTime);

		IReadOnlyList<IStreet> IOperationService.GetAllStreets() =>
			svc.GetAllStreets();

		IReadOnlyList<IStreet> IOperationService.GetActiveStreets() =>
			svc.GetActiveStreets();

		/// <summary>
		/// cities may be null, as its annotation says. searchType and fields are enum values passed
		/// on unchanged, so flag combinations are interpreted by svc.
		/// </summary>
		IReadOnlyList<IStreet> IOperationService.SearchStreets([NotNull] string query, SearchType searchType, StreetFields fields, [CanBeNull] IReadOnlyList<ICity> cities) =>
			svc.SearchStreets(query, searchType, fields, cities);

		/// <summary>
		/// query and credentials are passed on unchecked, and an empty query reaches svc as is.
		/// </summary>
		IReadOnlyList<IClient> IOperationService.SearchClients([NotNull] string query, [NotNull] ICredentials credentials, SearchType searchType, ClientFields fields) =>
			svc.SearchClients(query, credentials, searchType, fields);

		IReadOnlyList<IProductSize> IOperationService.GetProductScaleSizes([NotNull] IProductScale productScale) =>
			svc.GetProductScaleSizes(productScale);

		IReadOnlyList<IDeliveryOrder> IOperationService.GetRelatedDeliveryOrders([NotNull] IDeliveryOrder delivery) =>
			svc.GetRelatedDeliveryOrders(delivery);

		/// <summary>
		/// Edit sessions come from CreateEditSession and are committed here. This facade holds no
		/// session state between the two calls, since its only field is svc.
		/// </summary>
		ISubmittedEntities IOperationService.SubmitChanges([NotNull] IEditSession editSession, [NotNull] ICredentials credentials) =>
			svc.SubmitChanges(editSession, credentials);

		IEditSession IOperationService.CreateEditSession() =>
			svc.CreateEditSession();

		/// <summary>
		/// timeout may be null and is passed on unchanged, as in the warning and notification
		/// methods below.
		/// </summary>
		void IOperationService.AddErrorMessage([NotNull] string message, [NotNull] string sender, TimeSpan? timeout) =>
			svc.AddErrorMessage(message, sender, timeout);

		void IOperationService.AddWarningMessage([NotNull] string message, [NotNull] string sender, TimeSpan? timeout) =>
			svc.AddWarningMessage(message, sender, timeout);

		void IOperationService.AddNotificationMessage([NotNull] string message, [NotNull] string sender, TimeSpan? timeout) =>
			svc.AddNotificationMessage(message, sender, timeout);

		/// <summary>
		/// orderItems goes to svc as the whole list, in the caller's order.
		/// </summary>
		void IOperationService.PrintOrderItems([NotNull] IOrder order, [NotNull] IReadOnlyList<IOrderCookingItem> orderItems, [NotNull] ICredentials credentials) =>
			svc.PrintOrderItems(order, orderItems, credentials);

		/// <summary>
		/// printerSelectionMode is an enum value passed on unchanged.
		/// </summary>
		void IOperationService.PrintBillCheque([NotNull] IOrder order, [NotNull] ICredentials credentials, PrinterSelectionMode printerSelectionMode) =>
			svc.PrintBillCheque(order, credentials, printerSelectionMode);

		/// <summary>
		/// tapeWidth is passed on without a range check, so, for example, 0 or a negative width
		/// reaches svc unchanged. The string returned is svc's.
		/// </summary>
		string IOperationService.BillOrder([NotNull] IOrder order, int tapeWidth, [NotNull] ICredentials credentials) =>
			svc.BillOrder(order, tapeWidth, credentials);

		void IOperationService.CancelBill([NotNull] IOrder order, [NotNull] ICredentials credentials) =>
			svc.CancelBill(order, credentials);

		/// <summary>
		/// course is a value of type OrderItemCourse passed on unchanged; the items it covers are
		/// chosen by svc.
		/// </summary>
		void IOperationService.StartCourseCooking([NotNull] IOrder order, OrderItemCourse course, [NotNull] ICredentials credentials) =>
			svc.StartCourseCooking(order, course, credentials);

		/// <summary>
		/// Unlike StartCourseCooking, the caller names the exact items to start.
		/// </summary>
		void IOperationService.StartProductsCooking([NotNull] IOrder order, [NotNull] IReadOnlyList<IOrderCookingItem> products, [NotNull] ICredentials credentials) =>
			svc.StartProductsCooking(order, products, credentials);

		void IOperationService.PrintBanquet([NotNull] IReserve banquet, [NotNull] ICredentials credentials) =>
			svc.PrintBanquet(banquet, credentials);

		void IOperationService.PrintTableReservedCheque([NotNull] IReserve reserve, [NotNull] ICredentials credentials) =>
			svc.PrintTableReservedCheque(reserve, credentials);

		/// <summary>
		/// sum is a decimal passed on without rounding, and paymentType and isPaymentLocal reach
		/// svc exactly as given.
		/// </summary>
		void IOperationService.PayOrderAndPayOutOnUser([NotNull] IOrder order, bool isPaymentLocal, [NotNull] IPaymentType paymentType, decimal sum, 
			[NotNull] ICredentials credentials, [CanBeNull] ChequeAdditionalInfo chequeAdditionalInfo) =>
			svc.PayOrderAndPayOutOnUser(order, isPaymentLocal, paymentType, sum, credentials, chequeAdditionalInfo);

		/// <summary>
		/// chequeAdditionalInfo may be null, as its annotation says, and is passed on as null.
		/// </summary>
		void IOperationService.PayOrder([NotNull] IOrder order, bool isPaymentLocal, [NotNull] ICredentials credentials, [CanBeNull] ChequeAdditionalInfo chequeAdditionalInfo) =>
			svc.PayOrder(order, isPaymentLocal, credentials, chequeAdditionalInfo);

		/// <summary>
		/// Returns the IOrder that svc produces; this facade does not relate it to the input order.
		/// </summary>
		IOrder IOperationService.StornoOrder([NotNull] IOrder order, [NotNull] ICredentials credentials, [CanBeNull] ChequeAdditionalInfo chequeAdditionalInfo) =>
			svc.StornoOrder(order, credentials, chequeAdditionalInfo);

		/// <summary>
		/// Returns svc's list as is, so an empty list is passed back unchanged.
		/// </summary>
		IReadOnlyList<IOrder> IOperationService.SplitOrderBetweenCashRegisters([NotNull] IOrder order, [NotNull] ICredentials credentials) =>
			svc.SplitOrderBetweenCashRegisters(order, credentials);

		CheckSplitResultDto IOperationService.NeedToSplitOrderBeforePayment([NotNull] IOrder order) =>
			svc.NeedToSplitOrderBeforePayment(order);

		/// <summary>
		/// Returns svc's list unchanged; no filtering happens in this class.
		/// </summary>
		IReadOnlyList<IPaymentType> IOperationService.GetPaymentTypesToPayOutOnUser() =>
			svc.GetPaymentTypesToPayOutOnUser();

		/// <summary>
		/// Returns svc's answer directly; nothing here caches it between calls.
		/// </summary>
		bool IOperationService.CheckCanEditOrder([NotNull] IOrder order, [NotNull] ICredentials credentials) =>
			svc.CheckCanEditOrder(order, credentials);

		/// <summary>
		/// The parameter is the concrete Dictionary&lt;ProductAndSize, decimal&gt;, so callers must
		/// supply that type. It reaches svc unchanged.
		/// </summary>
		ProductsSellingRestrictions IOperationService.CheckStopListProductsSellingRestrictions(Dictionary<ProductAndSize, decimal> productsAndAmount, [NotNull] ICredentials credentials) =>
			svc.CheckStopListProductsSellingRestrictions(productsAndAmount, credentials);

		/// <summary>
		/// The registration pattern shared by the Register* members here: wrap the caller's object,
		/// register the wrapper with svc and return a DisposableSubscription holding both. Nothing
		/// in this class unregisters on its own, so the registration stays until the returned
		/// object is disposed.
		/// </summary>
		IDisposable IOperationService.RegisterPaymentSystem([NotNull] IPaymentProcessor paymentProcessor, bool canProcessPaymentReturnWithoutOrder, FiscalPaymentTypeGroup fiscalPaymentTypeGroup)
		{
			// svc receives the wrapper, never paymentProcessor itself.
			var wrapper = new RemotablePaymentProcessor(paymentProcessor);
			var res = svc.RegisterPaymentSystem(wrapper, canProcessPaymentReturnWithoutOrder, fiscalPaymentTypeGroup);
			// Disposing the result releases svc's handle first and then the wrapper.
			return new DisposableSubscription(res, wrapper);
		}

		/// <summary>
		/// Same wrap, register and bundle steps as RegisterPaymentSystem, with a factory wrapper in
		/// place of the processor wrapper.
		/// </summary>
		IDisposable IOperationService.RegisterCashRegisterFactory([NotNull] ICashRegisterFactory cashRegisterFactory)
		{
			var wrapper = new RemotableCashRegisterFactory(cashRegisterFactory);
			var res = svc.RegisterCashRegisterFactory(wrapper);
			return new DisposableSubscription(res, wrapper);
		}

		/// <summary>
		/// Same pattern as RegisterCashRegisterFactory; only the wrapper type and svc method
		/// differ.
		/// </summary>
		IDisposable IOperationService.RegisterScaleFactory([NotNull] IScaleFactory scaleFactory)
		{
			var wrapper = new RemotableScaleFactory(scaleFactory);
			var res = svc.RegisterScaleFactory(wrapper);
			return new DisposableSubscription(res, wrapper);
		}

		/// <summary>
		/// Same pattern again, with RemotableChequeTaskProcessor as the wrapper.
		/// </summary>
		IDisposable IOperationService.RegisterChequeTaskProcessor([NotNull] IChequeTaskProcessor chequeTaskProcessor)
		{
			var wrapper = new RemotableChequeTaskProcessor(chequeTaskProcessor);
			var res = svc.RegisterChequeTaskProcessor(wrapper);
			return new DisposableSubscription(res, wrapper);
		}

		/// <summary>
		/// providerId is passed to svc beside the wrapped callback. The callback takes no input and
		/// yields an array of serviceId and serviceName pairs.
		/// </summary>
		IDisposable IOperationService.RegisterExternalCourierServicesProvider([NotNull] string providerId, [NotNull] Func<(Guid serviceId, string serviceName)[]> getServicesCallback)
		{
			var callbackWrapper = new RemotableFunc<(Guid serviceId, string serviceName)[]>(getServicesCallback);
			var res = svc.RegisterExternalCourierServicesProvider(providerId, callbackWrapper);
			return new DisposableSubscription(res, callbackWrapper);
		}

		/// <summary>
		/// The callback maps a query string to an array of address tuples, and each tuple nests a
		/// second tuple of four key strings. The delegate is wrapped with the same generic type, so
		/// its shape reaches svc unchanged.
		/// </summary>
		IDisposable IOperationService.RegisterExternalAddressSearchProvider([NotNull] Func<string, (string city, string suburb, string street, string house, decimal latitude, decimal longitude, string postcode, (string countryKey, string regionKey, string cityKey, string streetKey))[]> getAddressesCallback)
		{
			var callbackWrapper = new RemotableFunc<string, (string city, string suburb, string street, string house, decimal latitude, decimal longitude, string postcode, (string countryKey, string regionKey, string cityKey, string streetKey))[]>(getAddressesCallback);
			var res = svc.RegisterExternalAddressSearchProvider(callbackWrapper);
			return new DisposableSubscription(res, callbackWrapper);
		}

		/// <summary>
		/// The callback maps a string to one ExternalCompanyInfo and is registered with the same
		/// bundle-and-dispose steps.
		/// </summary>
		IDisposable IOperationService.RegisterExternalCompanyInfoSearchProvider([NotNull] Func<string, ExternalCompanyInfo> getCompanyInfoCallback)
		{
			var callbackWrapper = new RemotableFunc<string, ExternalCompanyInfo>(getCompanyInfoCallback);
			var res = svc.RegisterExternalCompanyInfoSearchProvider(callbackWrapper);
			return new DisposableSubscription(res, callbackWrapper);
		}

		/// <summary>
		/// Both arguments are passed on unchecked; the yes-or-no answer is svc's.
		/// </summary>
		bool IOperationService.CanProductBePaidWithPaymentType([NotNull] IProduct product, [NotNull] IPaymentType paymentType) =>
			svc.CanProductBePaidWithPaymentType(product, paymentType);

		/// <summary>
		/// No confirmation or state check happens here before the deletion request goes to svc.
		/// </summary>
		void IOperationService.DeleteOrder([NotNull] IOrder order, [NotNull] ICredentials credentials) =>
			svc.DeleteOrder(order, credentials);

		/// <summary>
		/// reason is an enum value passed on unchanged.
		/// </summary>
		void IOperationService.CancelReserve([NotNull] IReserve reserve, ReserveCancelReason reason, [NotNull] ICredentials credentials) =>
			svc.CancelReserve(reserve, reason, credentials);

		/// <summary>
		/// externalId is matched by svc, and Guid.Empty gets no special handling here.
		/// </summary>
		IReserve IOperationService.TryGetReserveByExternalId(Guid externalId) =>
			svc.TryGetReserveByExternalId(externalId);

		/// <summary>
		/// IsAllCafeSessionsOpen and IsAllCafeSessionsClosed are separate svc calls, and neither is
		/// computed from the other in this class.
		/// </summary>
		bool IOperationService.IsAllCafeSessionsOpen() =>
			svc.IsAllCafeSessionsOpen();

		bool IOperationService.IsAllCafeSessionsClosed() =>
			svc.IsAllCafeSessionsClosed();

		bool IOperationService.IsMultiCashRegisterConfiguration() =>
			svc.IsMultiCashRegisterConfiguration();

		/// <summary>
		/// The result is a list of lists; the grouping of the order's items is done by svc.
		/// </summary>
		IReadOnlyList<IReadOnlyList<IOrderCookingItem>> IOperationService.GetOrderItemProductGroups([NotNull] IOrder order) =>
			svc.GetOrderItemProductGroups(order);

		IReadOnlyList<IPreliminaryOrder> IOperationService.GetPreliminaryOrders() =>
			svc.GetPreliminaryOrders();

		/// <summary>
		/// GetPreliminaryOrderById and TryGetPreliminaryOrderById are separate svc calls, and how
		/// each reacts to an unknown id is decided there.
		/// </summary>
		IPreliminaryOrder IOperationService.GetPreliminaryOrderById(Guid id) =>
			svc.GetPreliminaryOrderById(id);

		IPreliminaryOrder IOperationService.TryGetPreliminaryOrderById(Guid id) =>
			svc.TryGetPreliminaryOrderById(id);

		/// <summary>
		/// number, originName and products carry no annotation and are passed on without checks.
		/// </summary>
		IPreliminaryOrder IOperationService.CreatePreliminaryOrder(string number, string originName, IReadOnlyList<PreliminaryOrderItemProduct> products) =>
			svc.CreatePreliminaryOrder(number, originName, products);

		void IOperationService.DeletePreliminaryOrder([NotNull] IPreliminaryOrder order) =>
			svc.DeletePreliminaryOrder(order);

		/// <summary>
		/// Replaces number, origin name and product list in one call, and all three new values go
		/// to svc together.
		/// </summary>
		void IOperationService.ChangePreliminaryOrder([NotNull] IPreliminaryOrder order, string newNumber, string newOriginName, [NotNull] IReadOnlyList<PreliminaryOrderItemProduct> newProducts) =>
			svc.ChangePreliminaryOrder(order, newNumber, newOriginName, newProducts);

		/// <summary>
		/// Takes no arguments and returns nothing; its effect lies wholly in svc.
		/// </summary>
		void IOperationService.EnablePreliminaryOrdersScreen() =>
			svc.EnablePreliminaryOrdersScreen();

		/// <summary>
		/// cardNumber is passed on without normalisation, so spaces or leading zeros reach svc as
		/// typed.
		/// </summary>
		IDiscountCard IOperationService.SearchDiscountCardByNumber([NotNull] string cardNumber) =>
			svc.SearchDiscountCardByNumber(cardNumber);
		
		/// <summary>
		/// priceCategory and discountType may be null, as their annotations say, and are passed on
		/// as null.
		/// </summary>
		IDiscountCard IOperationService.CreateDiscountCard([NotNull] string cardNumber, [NotNull] string ownerName, [CanBeNull] IPriceCategory priceCategory, [CanBeNull] IDiscountType discountType) =>
			svc.CreateDiscountCard(cardNumber, ownerName, priceCategory, discountType);

		/// <summary>
		/// The card is named by its Guid, not by its number; the number is not part of this call.
		/// </summary>
		IDiscountCard IOperationService.UpdateDiscountCard(Guid id, [NotNull] string ownerName, [CanBeNull] IPriceCategory priceCategory, [CanBeNull] IDiscountType cardDiscountType) =>
			svc.UpdateDiscountCard(id, ownerName, priceCategory, cardDiscountType);

		/// <summary>
		/// Returns svc's bool unchanged; this class does not inspect the order's client list.
		/// </summary>
		bool IOperationService.AddClientToOrder([NotNull] IOrder order, [NotNull] IClient client, [NotNull] ICredentials credentials) =>
			svc.AddClientToOrder(order, client, credentials);

		bool IOperationService.RemoveOrderClient([NotNull] IOrder order, [NotNull] IClient client, [NotNull] ICredentials credentials) =>
			svc.RemoveOrderClient(order, client, credentials);

		void IOperationService.AddBraratroCardReferrerToOrder([NotNull] IOrder order, Guid referrerId) =>
			svc.AddBraratroCardReferrerToOrder(order, referrerId);

		/// <summary>
		/// paymentSystemKey is passed on unchecked and is matched by svc.
		/// </summary>
		IReadOnlyList<IPaymentType> IOperationService.GetActivePaymentTypes([NotNull] string paymentSystemKey) =>
			svc.GetActivePaymentTypes(paymentSystemKey);

		ISelectiveDiscountItemSettings IOperationService.TryGetSelectiveDiscountItemSettings([NotNull] IOrder Order, [NotNull] IDiscountItem DiscountItem) =>
			svc.TryGetSelectiveDiscountItemSettings(Order, DiscountItem);

		IClient IOperationService.TryGetClientByPhone([NotNull] string phone, [NotNull] ICredentials credentials) =>
			svc.TryGetClientByPhone(phone, credentials);

		/// <summary>
		/// chequeAdditionalInfo and organizationDetailsInfo may be null, as their annotations say,
		/// and are passed on as null.
		/// </summary>
		void IOperationService.ProcessPrepay([NotNull] IOrder order, [NotNull] IPaymentItem paymentItem, [NotNull] ICredentials credentials, 
			[CanBeNull] ChequeAdditionalInfo chequeAdditionalInfo, [CanBeNull] OrganizationDetailsInfo organizationDetailsInfo) =>
				svc.ProcessPrepay(order, paymentItem, credentials, chequeAdditionalInfo, organizationDetailsInfo);

		/// <summary>
		/// isReturnUnfiscalWhenCannotReturnFiscal is passed on as a flag; any fallback it selects
		/// happens in svc.
		/// </summary>
		void IOperationService.UnprocessPayment([NotNull] IOrder order, [NotNull] IPaymentItem paymentItem, [NotNull] ICredentials credentials,
			[CanBeNull] ChequeAdditionalInfo chequeAdditionalInfo, 
			bool isReturnUnfiscalWhenCannotReturnFiscal) =>
				svc.UnprocessPayment(order, paymentItem, credentials, chequeAdditionalInfo, isReturnUnfiscalWhenCannotReturnFiscal);

		/// <summary>
		/// guest and additionalData may be null. donationSum and isProcessed are passed on
		/// unchanged, and the created payment item comes back from svc.
		/// </summary>
		IPaymentItem IOperationService.AddDonation([NotNull] IOrder order, [NotNull] IDonationType donationType, [NotNull] IPaymentType paymentType, 
			[CanBeNull] IPaymentItemAdditionalData additionalData, bool isProcessed, decimal donationSum, [NotNull] ICredentials credentials, [CanBeNull] IOrderGuestItem guest) => 
			svc.AddDonation(order, donationType, paymentType, additionalData, isProcessed, donationSum, credentials, guest);

		/// <summary>
		/// Takes an IPaymentItem, the same type AddDonation returns.
		/// </summary>
		void IOperationService.DeleteDonation([NotNull] IOrder order, [NotNull] IPaymentItem paymentItem, [NotNull] ICredentials credentials) => 
			svc.DeleteDonation(order, paymentItem, credentials);

		void IOperationService.DeleteOrderAndHideItemsFromOlap([NotNull] IOrder order, [NotNull] ICredentials credentials) =>
			svc.DeleteOrderAndHideItemsFromOlap(order, credentials);

		/// <summary>
		/// This overload has no cancelComment parameter, unlike CancelNewDelivery; the other
		/// arguments go to svc in the same order.
		/// </summary>
		void IOperationService.CancelNewDeliveryAndHideItemsFromOlap([NotNull] IDeliveryOrder delivery, [NotNull] IDeliveryCancelCause cancelCause, 
			[NotNull] ICredentials credentials) =>
				svc.CancelNewDeliveryAndHideItemsFromOlap(delivery, cancelCause, credentials);

		/// <summary>
		/// OpenCafeSession and CloseCafeSession take only credentials, so the caller does not name
		/// which session is affected.
		/// </summary>
		void IOperationService.OpenCafeSession([NotNull] ICredentials credentials) =>
			svc.OpenCafeSession(credentials);

		void IOperationService.CloseCafeSession([NotNull] ICredentials credentials) =>
			svc.CloseCafeSession(credentials);

		/// <summary>
		/// cafeSession is passed whole, and the cash sum is computed by svc.
		/// </summary>
		decimal IOperationService.GetHostTerminalCafeSessionCashSum([NotNull] ICafeSession cafeSession) =>
			svc.GetHostTerminalCafeSessionCashSum(cafeSession);

		/// <summary>
		/// section may be null and checkIsConfigured is passed on unchanged. Of the six printer
		/// getters here, only TryGetReceiptChequePrinter and GetReportPrinter take no section.
		/// </summary>
		IPrinterQueueRef IOperationService.TryGetBillPrinter([CanBeNull] IRestaurantSection section, bool checkIsConfigured) =>
			svc.TryGetBillPrinter(section, checkIsConfigured);

		IPrinterQueueRef IOperationService.TryGetDocumentPrinter([CanBeNull] IRestaurantSection section, bool checkIsConfigured) =>
			svc.TryGetDocumentPrinter(section, checkIsConfigured);

		IPrinterQueueRef IOperationService.TryGetStickerPrinter([CanBeNull] IRestaurantSection section, bool checkIsConfigured) =>
			svc.TryGetStickerPrinter(section, checkIsConfigured);

		IPrinterQueueRef IOperationService.TryGetReceiptChequePrinter(bool checkIsConfigured) =>
			svc.TryGetReceiptChequePrinter(checkIsConfigured);

		/// <summary>
		/// Takes no arguments and, unlike the TryGet* printer getters, has no checkIsConfigured
		/// flag.
		/// </summary>
		IPrinterQueueRef IOperationService.GetReportPrinter() =>
			svc.GetReportPrinter();

		IPrinterQueueRef IOperationService.TryGetDishPrinter([CanBeNull] IRestaurantSection section, bool checkIsConfigured) =>
			svc.TryGetDishPrinter(section, checkIsConfigured);

		/// <summary>
		/// One of two Print overloads: this one takes a printer queue reference and a
		/// checkIsCompleted flag. The next one takes printing device info and has no such flag, and
		/// both return svc's bool.
		/// </summary>
		bool IOperationService.Print([NotNull] IPrinterQueueRef printer, [NotNull] Document document, bool checkIsCompleted) =>
			svc.Print(printer, document, checkIsCompleted);

		bool IOperationService.Print([NotNull] IPrintingDeviceInfo printer, [NotNull] Document document) =>
			svc.Print(printer, document);

		/// <summary>
		/// printer is a queue reference, the same type the TryGet*Printer members return.
		/// </summary>
		void IOperationService.OpenCashDrawer([NotNull] IPrinterQueueRef printer) =>
			svc.OpenCashDrawer(printer);

		/// <summary>
		/// All three inputs are marked [NotNull] and go to svc unchanged; the Document returned is
		/// svc's.
		/// </summary>
		Document IOperationService.GetReceiptMarkup([NotNull] ChequeTask chequeTask, [NotNull] CashRegisterChequeExtensions chequeExtensions,
			[NotNull] ICashRegisterInfo cashRegister) =>
				svc.GetReceiptMarkup(chequeTask, chequeExtensions, cashRegister);
			
		/// <summary>
		/// printingDeviceInfo may be null, as its annotation says. documentMarkup goes to svc and
		/// the formatted Document comes back.
		/// </summary>
		Document IOperationService.FormatDocumentOnPrintingDevice([CanBeNull] IPrintingDeviceInfo printingDeviceInfo, [NotNull] Document documentMarkup) =>
			svc.FormatDocumentOnPrintingDevice(printingDeviceInfo, documentMarkup);

		/// <summary>
		/// cashRegister may be null, as its annotation says; reportId is matched by svc.
		/// </summary>
		Document IOperationService.GetReportMarkupById([NotNull] string reportId, [CanBeNull] ICashRegisterInfo cashRegister) =>
			svc.GetReportMarkupById(reportId, cashRegister);

		/// <summary>
		/// Here the cash register is named by Guid rather than by an ICashRegisterInfo.
		/// </summary>
		void IOperationService.PrintReceiptCheque(Guid cashRegisterId, [NotNull] Document document) => 
			svc.PrintReceiptCheque(cashRegisterId, document);

		/// <summary>
		/// The raw form of external-operation registration. The handler deals directly in bytes,
		/// and any encoding is up to it and to its callers.
		/// </summary>
		IDisposable IOperationService.RegisterExternalOperation([NotNull] string serviceName, [NotNull] string operationName, [NotNull] Func<(byte[] request, string terminalName, int pluginModuleId, Guid clientId), byte[]> callback)
		{
			// callback is wrapped as is, with no serialization layer, so the bytes it receives and
			// returns are exactly the ones that svc passes.
			var callbackWrapper = new RemotableFunc<(byte[] request, string terminalName, int pluginModuleId, Guid clientId), byte[]>(callback);
			var res = svc.RegisterExternalOperation(serviceName, operationName, callbackWrapper);
			// Disposing the result releases svc's registration and then disposes the wrapper, the
			// same as for the typed overload.
			return new DisposableSubscription(res, callbackWrapper);
		}

		/// <summary>
		/// A handler registered through the generic RegisterExternalOperation reads zero bytes as
		/// default(TRequest) and otherwise expects a BinaryFormatter stream, so raw callers must
		/// follow the same rule to reach it.
		/// </summary>
		byte[] IOperationService.CallExternalOperation(int pluginModuleId, [NotNull] string serviceName, [NotNull] string operationName,
			[NotNull] byte[] request, ITerminal terminal) =>
				svc.CallExternalOperation(pluginModuleId, serviceName, operationName, request, terminal);

		/// <summary>
		/// Each entry is a triple of pluginModuleId, serviceName and operationName, the same three
		/// values CallExternalOperation takes.
		/// </summary>
		IReadOnlyList<(int pluginModuleId, string serviceName, string operationName)> IOperationService.GetExternalOperations() =>
			svc.GetExternalOperations();

		ITransportSettings IOperationService.GetTransportSettings() =>
			svc.GetTransportSettings();

		/// <summary>
		/// A one-shot callback: the action is usable only while this call runs, and nothing is
		/// handed back for the caller to dispose, unlike the Register* members.
		/// </summary>
		void IOperationService.ExecuteContinuousOperation([NotNull] Action<IOperationService> continuousOperation)
		{
			// The using block disposes the wrapper as soon as svc returns or throws, so the action
			// is reachable through it only during this call.
			using (var callbackWrapper = new RemotableAction<IOperationService>(continuousOperation))
				svc.ExecuteContinuousOperation(callbackWrapper);
		}

		/// <summary>
		/// cashRegister is passed on unchecked; whether a session is found is reported by svc's
		/// return value.
		/// </summary>
		ICafeSession IOperationService.TryGetCafeSessionByCashRegister([NotNull] ICashRegisterInfo cashRegister) =>
			svc.TryGetCafeSessionByCashRegister(cashRegister);

		string IOperationService.GetPaymentSystemKey([NotNull] IPaymentType paymentType) =>
			svc.GetPaymentSystemKey(paymentType);

		/// <summary>
		/// guestName, guestId and roomNumber are passed on as plain strings without validation.
		/// </summary>
		void IOperationService.SendHrsCardTransactionToServer(Guid orderId, string guestName, string guestId, string roomNumber) =>
			svc.SendHrsCardTransactionToServer(orderId, guestName, guestId, roomNumber);

		PastOrder IOperationService.GetPastOrder(Guid orderId) =>
			svc.GetPastOrder(orderId);

		/// <summary>
		/// Nullable filters reach svc as null when omitted, and this class applies no default
		/// range. isEndOfOrderNumber is passed on as a flag.
		/// </summary>
		IReadOnlyCollection<PastOrder> IOperationService.GetPastOrders(int? orderNumber, DateTime? minCloseTime, DateTime? maxCloseTime, bool isEndOfOrderNumber) =>
			svc.GetPastOrders(orderNumber, minCloseTime, maxCloseTime, isEndOfOrderNumber);

		/// <summary>
		/// minPaymentSum and maxPaymentSum are passed on without an order check, so, for example, a
		/// minimum of 100 with a maximum of 50 reaches svc as given.
		/// </summary>
		IReadOnlyCollection<PastOrder> IOperationService.GetPastOrdersBySum(decimal minPaymentSum, decimal maxPaymentSum, DateTime? minCloseTime, DateTime? maxCloseTime) =>
			svc.GetPastOrdersBySum(minPaymentSum, maxPaymentSum, minCloseTime, maxCloseTime);

		/// <summary>
		/// Nine arguments are passed on in declaration order. orderType, chequeAdditionalInfo,
		/// taxationSystem and organizationDetailsInfo may be null.
		/// </summary>
		void IOperationService.StornoPastOrder([NotNull] PastOrder pastOrder, [NotNull] IPaymentType paymentType,
			[NotNull] IRemovalType removalType, [NotNull] IRestaurantSection restaurantSection, [CanBeNull] IOrderType orderType,
			[NotNull] ICredentials credentials, [CanBeNull] ChequeAdditionalInfo chequeAdditionalInfo,
			TaxationSystem? taxationSystem, [CanBeNull] OrganizationDetailsInfo organizationDetailsInfo) =>
				svc.StornoPastOrder(pastOrder, paymentType, removalType, restaurantSection, orderType, credentials, chequeAdditionalInfo, taxationSystem, organizationDetailsInfo);

		/// <summary>
		/// Same shape as StornoPastOrder, but takes a list of PastOrderItem instead of a whole
		/// PastOrder.
		/// </summary>
		void IOperationService.StornoPastOrderItems([NotNull] IReadOnlyList<PastOrderItem> items, [NotNull] IPaymentType paymentType,
			[NotNull] IRemovalType removalType, [NotNull] IRestaurantSection restaurantSection, [CanBeNull] IOrderType orderType,
			[NotNull] ICredentials credentials, [CanBeNull] ChequeAdditionalInfo chequeAdditionalInfo, TaxationSystem? taxationSystem,
			[CanBeNull] OrganizationDetailsInfo organizationDetailsInfo) =>
				svc.StornoPastOrderItems(items, paymentType, removalType, restaurantSection, orderType, credentials, chequeAdditionalInfo, taxationSystem, organizationDetailsInfo);

		/// <summary>
		/// Each of these three getters returns svc's list unchanged.
		/// </summary>
		IReadOnlyList<IRemovalType> IOperationService.GetRemovalTypesToStornoPastOrderItems() =>
			svc.GetRemovalTypesToStornoPastOrderItems();

		IReadOnlyList<IPaymentType> IOperationService.GetPaymentTypesToStornoPastOrderItems() =>
			svc.GetPaymentTypesToStornoPastOrderItems();

		IReadOnlyList<TaxationSystem> IOperationService.GetTaxationSystemsToStornoPastOrderItems() =>
			svc.GetTaxationSystemsToStornoPastOrderItems();

		/// <summary>
		/// StartService and StopService take the same three arguments and differ only in the svc
		/// method called.
		/// </summary>
		void IOperationService.StartService([NotNull] IOrder order, [NotNull] IOrderServiceItem service, [NotNull] ICredentials credentials) =>
			svc.StartService(order, service, credentials);

		void IOperationService.StopService([NotNull] IOrder order, [NotNull] IOrderServiceItem service, [NotNull] ICredentials credentials) =>
			svc.StopService(order, service, credentials);

		/// <summary>
		/// Returns svc's byte array as is; this class does not interpret it.
		/// </summary>
		byte[] IOperationService.GetOrganizationFingerprint() =>
			svc.GetOrganizationFingerprint();

		/// <summary>
		/// One of two overloads that take either the IKitchenOrder or its Guid. newStatus is
		/// nullable, and a null is passed on as null.
		/// </summary>
		void IOperationService.SetKitchenOrderProcessingStatus([NotNull] IKitchenOrder order, KitchenOrderProcessingStatus? newStatus) =>
			svc.SetKitchenOrderProcessingStatus(order, newStatus);

		void IOperationService.SetKitchenOrderProcessingStatus(Guid kitchenOrderId, KitchenOrderProcessingStatus? newStatus) =>
			svc.SetKitchenOrderProcessingStatus(kitchenOrderId, newStatus);

		/// <summary>
		/// cookingItems and separateModifiers go to svc as separate lists. The bool result is
		/// svc's, and the Guid overload below behaves the same way.
		/// </summary>
		bool IOperationService.ChangeKitchenOrderItemsProcessingStatus([NotNull] IKitchenOrder order,
			[NotNull] IReadOnlyList<IKitchenOrderCookingItem> cookingItems,
			[NotNull] IReadOnlyList<IKitchenOrderModifierItem> separateModifiers, KitchenOrderItemProcessingStatus newStatus) =>
				svc.ChangeKitchenOrderItemsProcessingStatus(order, cookingItems, separateModifiers, newStatus);

		bool IOperationService.ChangeKitchenOrderItemsProcessingStatus(Guid kitchenOrderId,
			[NotNull] IReadOnlyList<IKitchenOrderCookingItem> cookingItems,
			[NotNull] IReadOnlyList<IKitchenOrderModifierItem> separateModifiers, KitchenOrderItemProcessingStatus newStatus) =>
				svc.ChangeKitchenOrderItemsProcessingStatus(kitchenOrderId, cookingItems, separateModifiers, newStatus);

		/// <summary>
		/// restaurantSection is passed on unchecked; the list returned is svc's.
		/// </summary>
		IReadOnlyList<KitchenStatusInfo> IOperationService.GetAvailableKitchenStatuses([NotNull] IRestaurantSection restaurantSection) =>
			svc.GetAvailableKitchenStatuses(restaurantSection);

		/// <summary>
		/// role and user may be null, as their annotations say; the bool result comes from svc.
		/// </summary>
		bool IOperationService.OpenPersonalSession([NotNull] ICredentials credentials, [CanBeNull] IRole role, [CanBeNull] IUser user) =>
			svc.OpenPersonalSession(credentials, role, user);

		/// <summary>
		/// user may be null, as its annotation says; the bool result comes from svc.
		/// </summary>
		bool IOperationService.ClosePersonalSession([NotNull] ICredentials credentials, [CanBeNull] IUser user) =>
			svc.ClosePersonalSession(credentials, user);

		IReadOnlyList<IRole> IOperationService.GetUserRoles([NotNull] IUser user) =>
			svc.GetUserRoles(user);

		/// <summary>
		/// orderRootItem carries no annotation and is passed on as given.
		/// </summary>
		IReadOnlyList<IAllergenGroup> IOperationService.GetAllergenGroupsByOrderRootItem(IOrderRootItem orderRootItem) =>
			svc.GetAllergenGroupsByOrderRootItem(orderRootItem);

		/// <summary>
		/// productIds is passed on as given, so an empty array or repeated ids reach svc unchanged.
		/// </summary>
		IReadOnlyList<IAllergenGroup> IOperationService.GetAllergenGroupsByProductIds(Guid[] productIds) =>
			svc.GetAllergenGroupsByProductIds(productIds);

		/// <summary>
		/// The same one-shot pattern as ExecuteContinuousOperation: the callback is reachable only
		/// while svc's call runs.
		/// </summary>
		void IOperationService.TryEditCurrentOrder([NotNull] Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> callback)
		{
			// The wrapper is disposed when svc returns. If svc never calls back, for example when
			// there is no current order, the callback simply never runs.
			using (var callbackWrapper = new RemotableAction<(IOrder order, IOperationService operationService, IViewManager viewManager)>(callback))
				svc.TryEditCurrentOrder(callbackWrapper);
		}

		/// <summary>
		/// The callback's collection of id and amount pairs is its reply to svc; this method itself
		/// returns nothing.
		/// </summary>
		void IOperationService.TryEditCurrentPaymentScreen([NotNull] Func<(IOrder order, IPaymentScreenUpdatedContext updateContext, IOperationService operationService, IViewManager viewManager), IReadOnlyCollection<(Guid id, decimal amount)>> callback)
		{
			// The Func wrapper is disposed in the same using pattern as the Action wrappers, once
			// svc returns.
			using (var callbackWrapper = new RemotableFunc<(IOrder order, IPaymentScreenUpdatedContext updateContext, IOperationService operationService, IViewManager viewManager), IReadOnlyCollection<(Guid id, decimal amount)>>(callback))
				svc.TryEditCurrentPaymentScreen(callbackWrapper);
		}

		/// <summary>
		/// The view-manager callback is wrapped for the length of this one call and disposed
		/// afterwards.
		/// </summary>
		void IOperationService.TryExecuteUiOperation([NotNull] Action<IViewManager> callback)
		{
			using (var callbackWrapper = new RemotableAction<IViewManager>(callback))
				svc.TryExecuteUiOperation(callbackWrapper);
		}

		/// <summary>
		/// Returns the Guid that svc gives back for the created kitchen order.
		/// </summary>
		Guid IOperationService.CreateKitchenOrder([NotNull] KitchenOrderDto kitchenOrder, [NotNull] ICredentials credentials) =>
			svc.CreateKitchenOrder(kitchenOrder, credentials);

		/// <summary>
		/// kitchenOrder carries no annotation and is passed on as given.
		/// </summary>
		void IOperationService.DeleteKitchenOrderItems(IKitchenOrder kitchenOrder) =>
			svc.DeleteKitchenOrderItems(kitchenOrder);

		IUser IOperationService.GetCurrentUser() =>
			svc.GetCurrentUser();

		IRole IOperationService.GetStrictAccordanceToScheduleUserRole(IUser user) =>
			svc.GetStrictAccordanceToScheduleUserRole(user);

		/// <summary>
		/// role carries no annotation and is passed on as given, null included.
		/// </summary>
		bool IOperationService.CheckPermission(IUser user, string permissionCode, IRole role) =>
			svc.CheckPermission(user, permissionCode, role);

		/// <summary>
		/// checkMode and the permissionCodes array are passed on unchanged, so an empty array
		/// reaches svc as is.
		/// </summary>
		bool IOperationService.CheckPermissions(IUser user, string[] permissionCodes, PermissionsCheckMode checkMode, IRole role)  =>
			svc.CheckPermissions(user, permissionCodes, checkMode, role);

		/// <summary>
		/// Menu buttons follow the registration pattern: the click action is wrapped, svc receives
		/// the caption and the wrapper, and the returned DisposableSubscription releases svc's
		/// handle and then disposes the wrapper.
		/// </summary>
		IDisposable IOperationService.AddButtonToPluginsMenu([NotNull] string caption, [NotNull] Action<(IViewManager viewManager, IReceiptPrinter receiptPrinter)> callback)
		{
			RemotableAction<(IViewManager viewManager, IReceiptPrinter receiptPrinter)> callbackWrapper = new RemotableAction<(IViewManager viewManager, IReceiptPrinter receiptPrinter)>(callback);
			// caption is passed on unchecked, so an empty caption reaches svc as is.
			var res = svc.AddButtonToPluginsMenu(caption, callbackWrapper);
			return new DisposableSubscription(res, callbackWrapper);
		}

		/// <summary>
		/// iconGeometry carries no annotation and is passed on as given, possibly null. The
		/// callback's tuple adds the order and the cash register.
		/// </summary>
		IDisposable IOperationService.AddButtonToClosedOrderScreen([NotNull] string caption, [NotNull] Action<(IViewManager viewManager, IOrder order, ICashRegisterInfo cashRegister)> callback, string iconGeometry)
		{
			var callbackWrapper = new RemotableAction<(IViewManager viewManager, IOrder order, ICashRegisterInfo cashRegister)>(callback);
			var res = svc.AddButtonToClosedOrderScreen(caption, callbackWrapper, iconGeometry);
			return new DisposableSubscription(res, callbackWrapper);
		}

		/// <summary>
		/// This button has no icon parameter. Its callback receives a previous order's Guid instead
		/// of an IOrder.
		/// </summary>
		IDisposable IOperationService.AddButtonToProductsReturnScreen([NotNull] string caption, [NotNull] Action<(IViewManager viewManager, Guid previousOrderId, ICashRegisterInfo cashRegister)> callback)
		{
			var callbackWrapper = new RemotableAction<(IViewManager viewManager, Guid previousOrderId, ICashRegisterInfo cashRegister)>(callback);
			var res = svc.AddButtonToProductsReturnScreen(caption, callbackWrapper);
			return new DisposableSubscription(res, callbackWrapper);
		}

		/// <summary>
		/// The callback receives the order, the service and the view manager, the same tuple
		/// TryEditCurrentOrder uses.
		/// </summary>
		IDisposable IOperationService.AddButtonToOrderEditScreen([NotNull] string caption, [NotNull] Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> callback, string iconGeometry)
		{
			var callbackWrapper = new RemotableAction<(IOrder order, IOperationService operationService, IViewManager viewManager)>(callback);
			var res = svc.AddButtonToOrderEditScreen(caption, callbackWrapper, iconGeometry);
			return new DisposableSubscription(res, callbackWrapper);
		}

		/// <summary>
		/// The callback receives the document and the view manager in one tuple.
		/// </summary>
		IDisposable IOperationService.AddButtonToDocumentsScreen([NotNull] string caption, [NotNull] Action<(IDocument document, IViewManager viewManager)> callback, string iconGeometry)
		{
			var callbackWrapper = new RemotableAction<(IDocument document, IViewManager viewManager)>(callback);
			var res = svc.AddButtonToDocumentsScreen(caption, callbackWrapper, iconGeometry);
			return new DisposableSubscription(res, callbackWrapper);
		}

		(Guid buttonId, IDisposable remove) IOperationService.AddButtonToPaymentScreen([NotNull] string caption, bool isChecked, bool isEnabled, [NotNull] Action<(IOrder order, IOperationService operationService, IViewManager viewManager, (Guid buttonId, string caption, bool isChecked, string iconGeometry) state)> callback, string iconGeometry)
		{
			// The callback's tuple includes a nested state tuple with the button's id, caption,
			// checked flag and icon.
			var callbackWrapper = new RemotableAction<(IOrder order, IOperationService operationService, IViewManager viewManager, (Guid buttonId, string caption, bool isChecked, string iconGeometry) state)>(callback);
			// svc returns a pair: the button's id and a handle for removing it.
			var res = svc.AddButtonToPaymentScreen(caption, isChecked, isEnabled, callbackWrapper, iconGeometry);
			// Only the removal handle is wrapped in DisposableSubscription. buttonId goes back as
			// svc returned it, and it is a Guid, the type UpdatePaymentScreenButtonState takes as
			// its first argument.
			return (res.buttonId, new DisposableSubscription(res.remove, callbackWrapper));
		}

		/// <summary>
		/// The callback receives only the view manager; the same bundle-and-dispose steps apply.
		/// </summary>
		IDisposable IOperationService.AddButtonToWindowsServiceMenu([NotNull] string caption, [NotNull] Action<IViewManager> callback)
		{
			var callbackWrapper = new RemotableAction<IViewManager>(callback);
			var res = svc.AddButtonToWindowsServiceMenu(caption, callbackWrapper);
			return new DisposableSubscription(res, callbackWrapper);
		}

		/// <summary>
		/// isChecked and isEnabled are nullable, and caption and iconGeometry carry no annotation.
		/// This class passes nulls on unchanged, and their meaning is settled by svc.
		/// </summary>
		void IOperationService.UpdatePaymentScreenButtonState(Guid buttonId, string caption, bool? isChecked, bool? isEnabled, string iconGeometry) =>
			svc.UpdatePaymentScreenButtonState(buttonId, caption, isChecked, isEnabled, iconGeometry);

		/// <summary>
		/// svc's IDisposable is returned directly, with no DisposableSubscription, because no
		/// callback is involved and so there is no wrapper to dispose. rank is a byte, limited to 0
		/// to 255 by its type, and widthRate is passed on unchecked.
		/// </summary>
		IDisposable IOperationService.AddStatusBarInfo([NotNull] string text, bool isError, byte rank, double widthRate) =>
			svc.AddStatusBarInfo(text, isError, rank, widthRate);

		/// <summary>
		/// The handler maps an order to a decimal and is registered like the other callbacks,
		/// through a DisposableSubscription.
		/// </summary>
		IDisposable IOperationService.RegisterCustomRoundingHandler([NotNull] Func<IOrder, decimal> callback)
		{
			var callbackWrapper = new RemotableFunc<IOrder, decimal>(callback);
			var res = svc.RegisterCustomRoundingHandler(callbackWrapper);
			return new DisposableSubscription(res, callbackWrapper);
		}

		/// <summary>
		/// The before and after handlers share the same signature, a cookingPointId and document
		/// pair mapped to a Document, and differ only in the svc method they register with.
		/// </summary>
		IDisposable IOperationService.RegisterBeforeFormatDocumentHandler([NotNull] Func<(Guid cookingPointId, Document doc), Document> callback)
		{
			var callbackWrapper = new RemotableFunc<(Guid cookingPointId, Document doc), Document>(callback);
			var res = svc.RegisterBeforeFormatDocumentHandler(callbackWrapper);
			return new DisposableSubscription(res, callbackWrapper);
		}

		/// <summary>
		/// Mirror of the method above, registered with the after-format svc method instead.
		/// </summary>
		IDisposable IOperationService.RegisterAfterFormatDocumentHandler([NotNull] Func<(Guid cookingPointId, Document doc), Document> callback)
		{
			var callbackWrapper = new RemotableFunc<(Guid cookingPointId, Document doc), Document>(callback);
			var res = svc.RegisterAfterFormatDocumentHandler(callbackWrapper);
			return new DisposableSubscription(res, callbackWrapper);
		}

		/// <summary>
		/// includeDeleted is passed on unchanged. barcode carries no annotation and is not checked
		/// here.
		/// </summary>
		IProduct IOperationService.GetProductByBarcode(string barcode, bool includeDeleted) =>
			svc.GetProductByBarcode(barcode, includeDeleted);
		
		/// <summary>
		/// courierName, courierPhone and courierComment are passed on without validation; the ride
		/// is named by Guid.
		/// </summary>
		void IOperationService.ChangeRideExternalCourier(Guid rideId, string courierName, string courierPhone, string courierComment, ICredentials credentials) =>
			svc.ChangeRideExternalCourier(rideId, courierName, courierPhone, courierComment, credentials);

		/// <summary>
		/// newStatus is an enum value, and statusDetails is passed on as given.
		/// </summary>
		void IOperationService.ChangeRideStatus(Guid rideId, RideStatus newStatus, string statusDetails, ICredentials credentials) =>
			svc.ChangeRideStatus(rideId, newStatus, statusDetails, credentials);

		void IOperationService.ChangeRideExternalId(Guid rideId, string externalId) =>
			svc.ChangeRideExternalId(rideId, externalId);
		
		/// <summary>
		/// The ride is looked up by the delivery order's Guid, and any miss is reported by svc's
		/// return value.
		/// </summary>
		Ride IOperationService.TryGetRideByDeliveryOrderId(Guid orderId) =>
			svc.TryGetRideByDeliveryOrderId(orderId);

		/// <summary>
		/// user is passed on unchecked; the team returned is svc's.
		/// </summary>
		IWaiterTeam IOperationService.TryGetWaiterTeamForUser(IUser user) => svc.TryGetWaiterTeamForUser(user);
   
		/// <summary>
		/// The handler receives the order, an optional client id, the split mode, the per-client
		/// sums and the current invoice items, and returns the items to use. It is registered with
		/// the same bundle-and-dispose steps as the other handlers.
		/// </summary>
		IDisposable IOperationService.RegisterBuildEInvoiceOrderItemsHandler([NotNull] Func<(IOrder order, Guid? clientId, PaymentSplitMode paymentSplitMode, IReadOnlyCollection<(Guid? clientId, decimal endSum, bool preferChequeItemsWithDiscount)> splittedClientsSums, IReadOnlyCollection<VatInvoiceOrderItem> orderItems), IReadOnlyCollection<VatInvoiceOrderItem>> callback)
		{
			var callbackWrapper = new RemotableFunc<(IOrder order, Guid? clientId, PaymentSplitMode paymentSplitMode, IReadOnlyCollection<(Guid? clientId, decimal endSum, bool preferChequeItemsWithDiscount)> splittedClientsSums, IReadOnlyCollection<VatInvoiceOrderItem> orderItems), IReadOnlyCollection<VatInvoiceOrderItem>>(callback);
			var res = svc.RegisterBuildEInvoiceOrderItemsHandler(callbackWrapper);
			return new DisposableSubscription(res, callbackWrapper);
		}

		/// <summary>
		/// One of two overloads that take either the IKitchenOrder or its Guid; key and
		/// externalDataItem go to svc unchanged.
		/// </summary>
		void IOperationService.AddOrUpdateKitchenOrderExternalData([NotNull] IKitchenOrder order, [NotNull] string key,
			[NotNull] ExternalDataItem externalDataItem) =>
			svc.AddOrUpdateKitchenOrderExternalData(order, key, externalDataItem);

		void IOperationService.AddOrUpdateKitchenOrderExternalData(Guid kitchenOrderId, [NotNull] string key,
			[NotNull] ExternalDataItem externalDataItem) =>
			svc.AddOrUpdateKitchenOrderExternalData(kitchenOrderId, key, externalDataItem);

		/// <summary>
		/// key is passed on unchecked, so a key with no data behind it is handled by svc.
		/// </summary>
		void IOperationService.DeleteKitchenOrderExternalData([NotNull] IKitchenOrder order, [NotNull] string key) =>
			svc.DeleteKitchenOrderExternalData(order, key);

		string IOperationService.TryGetKitchenOrderExternalDataByKey([NotNull] IKitchenOrder order, [NotNull] string key) =>
			svc.TryGetKitchenOrderExternalDataByKey(order, key);

		string IOperationService.TryGetKitchenOrderExternalDataByKey(Guid kitchenOrderId, [NotNull] string key) =>
			svc.TryGetKitchenOrderExternalDataByKey(kitchenOrderId, key);

		/// <summary>
		/// Item-level data is addressed by the kitchen order plus baseOrderItemId, and then by key.
		/// </summary>
		void IOperationService.AddOrUpdateKitchenOrderItemExternalData([NotNull] IKitchenOrder order, Guid baseOrderItemId,
			[NotNull] string key, [NotNull] ExternalDataItem externalDataItem) =>
			svc.AddOrUpdateKitchenOrderItemExternalData(order, baseOrderItemId, key, externalDataItem);

		void IOperationService.DeleteKitchenOrderItemExternalData([NotNull] IKitchenOrder order, Guid baseOrderItemId,
			[NotNull] string key) =>
			svc.DeleteKitchenOrderItemExternalData(order, baseOrderItemId, key);

		string IOperationService.TryGetKitchenOrderItemExternalDataByKey([NotNull] IKitchenOrder order, Guid baseOrderItemId,
			[NotNull] string key) =>
			svc.TryGetKitchenOrderItemExternalDataByKey(order, baseOrderItemId, key);

		/// <summary>
		/// publicDataOnly is passed on as given, as in GetKitchenOrderAllExternalData below.
		/// </summary>
		IReadOnlyDictionary<string, string> IOperationService.GetKitchenOrderItemAllExternalData([NotNull] IKitchenOrder order,
			Guid baseOrderItemId, bool publicDataOnly) =>
			svc.GetKitchenOrderItemAllExternalData(order, baseOrderItemId, publicDataOnly);

		IReadOnlyDictionary<string, string> IOperationService.GetKitchenOrderAllExternalData([NotNull] IKitchenOrder order,
			bool publicDataOnly) =>
			svc.GetKitchenOrderAllExternalData(order, publicDataOnly);

		/// <summary>
		/// newTerminal and credentials go to svc unchanged; this facade does not compare
		/// newTerminal with the current host terminal.
		/// </summary>
		void IOperationService.ChangeGroupMainTerminal([NotNull] ITerminal newTerminal, [NotNull] ICredentials credentials) =>
			svc.ChangeGroupMainTerminal(newTerminal, credentials);

		/// <summary>
		/// The custom-data members form a key-value store held by svc. This class keeps no copy of
		/// it, so each call reaches svc.
		/// </summary>
		void IOperationService.AddOrUpdateCustomData([NotNull] string key, [NotNull] string value) =>
			svc.AddOrUpdateCustomData(key, value);

		/// <summary>
		/// Returns svc's bool, so a missing key is reported through the result rather than an
		/// exception from this class.
		/// </summary>
		bool IOperationService.TryRemoveCustomData([NotNull] string key) =>
			svc.TryRemoveCustomData(key);

		string IOperationService.TryGetCustomData([NotNull] string key) =>
			svc.TryGetCustomData(key);

		void IOperationService.ClearCustomData() =>
			svc.ClearCustomData();

		/// <summary>
		/// The dictionary is returned as svc built it.
		/// </summary>
		IDictionary<string, string> IOperationService.GetAllCustomData() =>
			svc.GetAllCustomData();

		IReadOnlyList<IRestaurantSection> IOperationService.GetHostTerminalRestaurantSections() =>
			svc.GetHostTerminalRestaurantSections();

		/// <summary>
		/// date may be null, and this class supplies no default date.
		/// </summary>
		Dictionary<IAdditionalCurrency, decimal> IOperationService.GetCurrencyRates(DateTime? date) =>
			svc.GetCurrencyRates(date);

		/// <summary>
		/// The rates are chosen by svc for the given order.
		/// </summary>
		Dictionary<IAdditionalCurrency, decimal> IOperationService.GetCurrencyRatesForOrder([NotNull] IOrder order) =>
			svc.GetCurrencyRatesForOrder(order);

		/// <summary>
		/// cashRegister carries no annotation and is passed on as given. The PostResult is svc's.
		/// </summary>
		PostResult IOperationService.OpenCashRegisterSession(ICashRegisterInfo cashRegister, [NotNull] ICredentials credentials) =>
			svc.OpenCashRegisterSession(cashRegister, credentials);

		/// <summary>
		/// printCashRegisterTape is passed on as a flag.
		/// </summary>
		PostResult IOperationService.DoZReport(ICashRegisterInfo cashRegister, bool printCashRegisterTape, [NotNull] ICredentials credentials) =>
			svc.DoZReport(cashRegister, printCashRegisterTape, credentials);

		/// <summary>
		/// ignoreSuspending is passed on as a flag; this method returns nothing.
		/// </summary>
		void IOperationService.CashRegisterOpenDrawer(ICashRegisterInfo cashRegister, bool ignoreSuspending, [NotNull] ICredentials credentials) =>
			svc.CashRegisterOpenDrawer(cashRegister, ignoreSuspending, credentials);

		bool IOperationService.CashRegisterDrawerIsOpened([NotNull] ICashRegisterInfo cashRegister, [NotNull] ICredentials credentials) =>
			svc.CashRegisterDrawerIsOpened(cashRegister, credentials);

		PostResult IOperationService.GetCashRegisterData(ICashRegisterInfo cashRegister, [NotNull] ICredentials credentials) =>
			svc.GetCashRegisterData(cashRegister, credentials);

		/// <summary>
		/// statusFields lists the fields to query and is passed on unchanged.
		/// </summary>
		CashRegisterStatus IOperationService.GetCashRegisterStatus(ICashRegisterInfo cashRegister,
			[NotNull] IReadOnlyList<CashRegisterStatusField> statusFields, [NotNull] ICredentials credentials) =>
			svc.GetCashRegisterStatus(cashRegister, statusFields, credentials);

		QueryInfoResult IOperationService.GetQueryInfo(ICashRegisterInfo cashRegister, [NotNull] ICredentials credentials) =>
			svc.GetQueryInfo(cashRegister, credentials);

		/// <summary>
		/// command is passed on unchanged, and the DirectIoResult comes from svc.
		/// </summary>
		DirectIoResult IOperationService.CashRegisterDirectIO(ICashRegisterInfo cashRegister, [NotNull] CommandExecute command, [NotNull] ICredentials credentials) =>
			svc.CashRegisterDirectIO(cashRegister, command, credentials);

		AutosearchDeviceSettingsResult IOperationService.AutosearchSettings(ICashRegisterInfo cashRegister, [NotNull] ICredentials credentials) =>
			svc.AutosearchSettings(cashRegister, credentials);

		FiscalTagsResult IOperationService.GetDocumentFiscalTags(ICashRegisterInfo cashRegister, [NotNull] GetFiscalTagsTask task,
			[NotNull] ICredentials credentials) =>
				svc.GetDocumentFiscalTags(cashRegister, task, credentials);

		/// <summary>
		/// settings is the concrete List&lt;DeviceSetting&gt; and is passed on unchanged.
		/// </summary>
		ConfigureDeviceSettingsResult IOperationService.ConfigureSettings(ICashRegisterInfo cashRegister,
			[NotNull] List<DeviceSetting> settings, [NotNull] ICredentials credentials) =>
				svc.ConfigureSettings(cashRegister, settings, credentials);

		/// <summary>
		/// CashRegisterStart and CashRegisterStop take the same arguments and differ only in the
		/// svc method called.
		/// </summary>
		void IOperationService.CashRegisterStart(ICashRegisterInfo cashRegister, [NotNull] ICredentials credentials) =>
			svc.CashRegisterStart(cashRegister, credentials);

		void IOperationService.CashRegisterStop(ICashRegisterInfo cashRegister, [NotNull] ICredentials credentials) =>
			svc.CashRegisterStop(cashRegister, credentials);

		/// <summary>
		/// chequeSale is passed on unchanged; the marking check is done by svc.
		/// </summary>
		CheckFfd12MarkingResult IOperationService.CheckFfd12Marking(ICashRegisterInfo cashRegister, [NotNull] ChequeSale chequeSale,
			[NotNull] ICredentials credentials) =>
			svc.CheckFfd12Marking(cashRegister, chequeSale, credentials);
		
		/// <summary>
		/// cookingPlaceType carries no annotation and is passed on as given.
		/// </summary>
		IPointOfSale IOperationService.TryGetPointOfSaleByCookingPlaceType(ICookingPlaceType cookingPlaceType) => 
			svc.TryGetPointOfSaleByCookingPlaceType(cookingPlaceType);

		PrinterDriverParameters IOperationService.GetPrinterDriverParameters(IPrintingDeviceInfo printer) =>
			svc.GetPrinterDriverParameters(printer);

		/// <summary>
		/// Asked of svc on every call; this class caches no connection state.
		/// </summary>
		bool IOperationService.IsConnectedToMainTerminal() => 
			svc.IsConnectedToMainTerminal();

		/// <summary>
		/// The bulk form: order-level data and per-item data go to svc in a single call instead of
		/// one AddOrUpdate call per key.
		/// </summary>
		void IOperationService.ComplexAddOrUpdateKitchenOrderAndItemsExternalData(IKitchenOrder order, IDictionary<string, ExternalDataItem> orderExternalData,
			IDictionary<IKitchenOrderCookingItem, IDictionary<string, ExternalDataItem>> itemsExternalData) =>
			svc.ComplexAddOrUpdateKitchenOrderAndItemsExternalData(order, orderExternalData, itemsExternalData);

		/// <summary>
		/// The bulk delete that mirrors the method above. Keys are given as HashSets, so no key can
		/// appear twice for the same order or item.
		/// </summary>
		void IOperationService.ComplexDeleteKitchenOrderAndItemsExternalData(IKitchenOrder order, HashSet<string> orderExternalDataKeys, IDictionary<IKitchenOrderCookingItem, HashSet<string>> itemsExternalDataKeys) =>
			svc.ComplexDeleteKitchenOrderAndItemsExternalData(order, orderExternalDataKeys, itemsExternalDataKeys);

		/// <summary>
		/// printer may be null, as its annotation says, and is passed on as null.
		/// </summary>
		void IOperationService.PrintCashMemoCheque([NotNull] PastOrder pastOrder, [CanBeNull] IPrintingDeviceInfo printer, [NotNull] ICredentials credentials) =>
			svc.PrintCashMemoCheque(pastOrder, printer, credentials);

		/// <summary>
		/// printingDeviceInfo may be null, and the markup Document is svc's.
		/// </summary>
		Document IOperationService.GetCashMemoMarkup([NotNull] PastOrder pastOrder, [CanBeNull] IPrintingDeviceInfo printingDeviceInfo) =>
			svc.GetCashMemoMarkup(pastOrder, printingDeviceInfo);

		/// <summary>
		/// Сбрасывает счётчик заказов
		/// </summary>
		void IOperationService.ResetOrderCounter() =>
			svc.ResetOrderCounter();

		/// <summary>
		/// Получает информацию о картах лояльности плагина, примененных к заказу
		/// </summary>
		IReadOnlyList<CardLoyaltyDiscount> IOperationService.GetCardLoyaltyDiscounts(Guid orderId) =>
			svc.GetCardLoyaltyDiscounts(orderId);

		/// <summary>
		/// Получить все кухонные заказы из базы данных фронта
		/// </summary>
		/// <param name="includeExternalData">Включить в выборку внешние данные <see cref="IKitchenOrder.GetAllExternalData"/></param>
		/// <remarks>Может быть ресурсоёмкой операцией</remarks>
		IReadOnlyCollection<IKitchenOrder> IOperationService.GetKitchenOrders(bool includeExternalData) =>
			svc.GetKitchenOrders(includeExternalData);

		/// <summary>
		/// Попробовать получить кухонный заказ привязанный к базовому заказу
		/// </summary>
		IKitchenOrder IOperationService.TryGetKitchenOrderByOrder(IOrder baseOrder) =>
			svc.TryGetKitchenOrderByOrder(baseOrder);

		/// <summary>
		/// Подписаться на получение произвольного вида уведомления
		/// </summary>
		IObservable<string> IOperationService.GetExternalNotificationSubscription(string subscriptionName) =>
			svc.GetExternalNotificationSubscription(subscriptionName);

		/// <summary>
		/// Вызвать уведомление
		/// </summary>
		void IOperationService.InvokeExternalNotification(string subscriptionName, string notificationData) => 
			svc.InvokeExternalNotification(subscriptionName, notificationData);

		/// <summary>
		/// Получить все имена используемых плагинами уведомлений
		/// </summary>
		IReadOnlyList<string> IOperationService.GetAllExternalNotificationsNames() =>
			svc.GetAllExternalNotificationsNames();

		/// <summary>
		/// Добавить событие о вскрытии акцизного товара (подтоптывание)
		/// </summary>
		void IOperationService.AddEgaisMarkEventForCocktailsVolume(
			(string fsrarId, string ean13Barcode, DateTime expiryDate) egaisUnsealProductData,
			int? volume, IUser user, IRestaurantSection section) =>
			svc.AddEgaisMarkEventForCocktailsVolume(egaisUnsealProductData, volume, user, section);

		/// <summary>
		/// Добавить событие расхода продукции для ЕГАИС
		/// </summary>
		void IOperationService.AddEventToProcessProductDatasIntoClosed(IReadOnlyList<(Guid productId, int? measureUnitId, 
			string alcoCode, string productType, decimal productPortion)> productDatas, string fsRarId, DateTime date, IUser user, 
			string cashRegisterNumber, string shift, string chequeNumber) =>
			svc.AddEventToProcessProductDatasIntoClosed(productDatas, fsRarId, date, user, cashRegisterNumber, shift, chequeNumber);

		/// <summary>
		/// Получить все столы
		/// </summary>
		/// <param name="currentGroupMode">учитывать ли подключение к основному терминалу. false - всех столов терминала, true -c учетом подключения (get all tables)</param>
		/// <returns>Все столы</returns>
		IReadOnlyList<ITable> IOperationService.GetTables(bool currentGroupMode) =>
			svc.GetTables(currentGroupMode);

		/// <summary>
		/// Получить все роли
		/// </summary>
		/// <returns>все роли</returns>
		IReadOnlyList<IRole> IOperationService.GetRoles() =>
			svc.GetRoles();

		/// <summary>
		/// Получить все секции ресторана фронта
		/// </summary>
		IReadOnlyList<IRestaurantSection> IOperationService.GetRestaurantSections() =>
			svc.GetRestaurantSections();

		/// <summary>
		/// Получить все группы терминалов
		/// </summary>
		/// <returns>Все группы терминалов</returns>
		IReadOnlyList<ITerminalsGroup> IOperationService.GetTerminalsGroups() =>
			svc.GetTerminalsGroups();

		/// <summary>
		/// Получить все типы заказов
		/// </summary>
		IReadOnlyList<IOrderType> IOperationService.GetOrderTypes() =>
			svc.GetOrderTypes();

		/// <summary>
		/// Получить все удаленные типы заказов
		/// </summary>
		IReadOnlyList<IOrderType> IOperationService.GetDeletedOrderTypes() =>
			svc.GetDeletedOrderTypes();

		/// <summary>
		/// Получить все группы товаров фронта
		/// </summary>
		IReadOnlyList<IProductGroup> IOperationService.GetProductGroups() =>
			svc.GetProductGroups();

		/// <summary>
		/// Получить все категории блюд фронта
		/// </summary>
		IReadOnlyList<IProductCategory> IOperationService.GetProductCategories() =>
			svc.GetProductCategories();

		/// <summary>
		/// Получить все категории позиций фронта
		/// </summary>
		IReadOnlyList<IProductItemCategory> IOperationService.GetProductItemCategories() =>
			svc.GetProductItemCategories();

		/// <summary>
		/// Получить все шкалы весов фронта
		/// </summary>
		IReadOnlyList<IProductScale> IOperationService.GetProductScales() =>
			svc.GetProductScales();

		/// <summary>
		/// Получить все единицы измерения фронта
		/// </summary>
		IReadOnlyList<IMeasuringUnit> IOperationService.GetMeasuringUnits() =>
			svc.GetMeasuringUnits();

		/// <summary>
		/// Получить все размеры фронта
		/// </summary>
		IReadOnlyList<IProductSize> IOperationService.GetProductSizes() =>
			svc.GetProductSizes();

		/// <summary>
		/// Получить все теги фронта
		/// </summary>
		IReadOnlyList<IProductTag> IOperationService.GetProductTags() =>
			svc.GetProductTags();

		/// <summary>
		/// Получить все группы тегов фронта
		/// </summary>
		IReadOnlyList<IProductTagGroup> IOperationService.GetProductTagGroups() =>
			svc.GetProductTagGroups();

		/// <summary>
		/// Получить все составные позиции фронта
		/// </summary>
		IReadOnlyList<ICompoundItemTemplate> IOperationService.GetCompoundItemTemplates() =>
			svc.GetCompoundItemTemplates();
		
		/// <summary>
		/// Получить все типы мест приготовления фронта
		/// </summary>
		IReadOnlyList<ICookingPlaceType> IOperationService.GetCookingPlaceTypes() =>
			svc.GetCookingPlaceTypes();

		/// <summary>
		/// Получить все ценовые категории фронта
		/// </summary>
		IReadOnlyList<IPriceCategory> IOperationService.GetPriceCategories() =>
			svc.GetPriceCategories();

		/// <summary>
		/// Получить все типы скидок фронта
		/// </summary>
		IReadOnlyList<IDiscountType> IOperationService.GetDiscountTypes() =>
			svc.GetDiscountTypes();

		/// <summary>
		/// Получить все дисконтные карты фронта
		/// </summary>
		IReadOnlyList<IDiscountCard> IOperationService.GetDiscountCards() =>
			svc.GetDiscountCards();

		/// <summary>
		/// Получить все списки складских запасов
		/// </summary>
		IReadOnlyList<IProductStocksList> IOperationService.GetProductStocksLists() =>
			svc.GetProductStocksLists();

		/// <summary>
		/// Получить все причины отмены доставки
		/// </summary>
		IReadOnlyList<IDeliveryCancelCause> IOperationService.GetDeliveryCancelCauses() =>
			svc.GetDeliveryCancelCauses();

		/// <summary>
		/// Получить все регионы
		/// </summary>
		IReadOnlyList<IRegion> IOperationService.GetRegions() =>
			svc.GetRegions();

		/// <summary>
		/// Получить все города
		/// </summary>
		IReadOnlyList<ICity> IOperationService.GetCities() =>
			svc.GetCities();

		/// <summary>
		/// Получить все источники продаж
		/// </summary>
		IReadOnlyList<IMarketingSource> IOperationService.GetMarketingSources() =>
			svc.GetMarketingSources();

	   /// <summary>
		/// Получить все пункты анкетирования
		/// </summary>
		IReadOnlyList<ISurveyItem> IOperationService.GetSurveyItems() =>
			svc.GetSurveyItems();

		/// <summary>
		/// Получить все типы оплаты
		/// </summary>
		IReadOnlyList<IPaymentType> IOperationService.GetPaymentTypes() =>
			svc.GetPaymentTypes();

		/// <summary>
		/// Получить все категории налогов
		/// </summary>
		IReadOnlyList<ITaxCategory> IOperationService.GetTaxCategories() =>
			svc.GetTaxCategories();

		/// <summary>
		/// Получить все кассы
		/// </summary>
		IReadOnlyList<ICashRegisterInfo> IOperationService.GetCashRegisterInfos() =>
			svc.GetCashRegisterInfos();

		/// <summary>
		/// Получить все печатающие устройства
		/// </summary>
		IReadOnlyList<IPrintingDeviceInfo> IOperationService.GetPrintingDeviceInfos() =>
			svc.GetPrintingDeviceInfos();

		/// <summary>
		/// Получить все кассовые смены
		/// </summary>
		IReadOnlyList<ICafeSession> IOperationService.GetCafeSessions() =>
			svc.GetCafeSessions();

		/// <summary>
		/// Получить все команды официантов
		/// </summary>
		IReadOnlyList<IWaiterTeam> IOperationService.GetWaiterTeams() =>
			svc.GetWaiterTeams();

		/// <summary>
		/// Получить все документы
		/// </summary>
		IReadOnlyList<IDocument> IOperationService.GetDocuments() =>
			svc.GetDocuments();

		/// <summary>
		/// Попробовать получить пользователя по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Пользователь или null если пользователь не найден</returns>
		IUser IOperationService.TryGetUserById(Guid id) =>
			svc.TryGetUserById(id);

		/// <summary>
		/// Получить пользователя по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Пользователь</returns>
		/// <exception cref="KeyNotFoundException">Если пользователь не найден</exception> 
		IUser IOperationService.GetUserById(Guid id) =>
			svc.GetUserById(id);

		/// <summary>
		/// Попробовать получить роль по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Роль или null если роль не найдена</returns>
		IRole IOperationService.TryGetRoleById(Guid id) =>
			svc.TryGetRoleById(id);

		/// <summary>
		/// Получить роль по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Роль</returns>
		/// <exception cref="KeyNotFoundException">Если роль не найдена</exception> 
		IRole IOperationService.GetRoleById(Guid id) =>
			svc.GetRoleById(id);

		/// <summary>
		/// Попробовать получить стол по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Стол или null, если стол не найден</returns>
		ITable IOperationService.TryGetTableById(Guid id) =>
			svc.TryGetTableById(id);

		/// <summary>
		/// Получить стол по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Стол</returns>
		/// <exception cref="KeyNotFoundException">Если стол не найден</exception> 
		ITable IOperationService.GetTableById(Guid id) =>
			svc.GetTableById(id);

		/// <summary>
		/// Попробовать получить секцию ресторана фронта по идентификатору
		/// </summary>
		IRestaurantSection IOperationService.TryGetRestaurantSectionById(Guid id) =>
			svc.TryGetRestaurantSectionById(id);

		/// <summary>
		/// Получить секцию ресторана фронта по идентификатору
		/// </summary>
		IRestaurantSection IOperationService.GetRestaurantSectionById(Guid id) =>
			svc.GetRestaurantSectionById(id);

		/// <summary>
		/// Попробовать получить группу терминалов по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Группа терминалов или null, если группа терминалов не найдена</returns>
		ITerminalsGroup IOperationService.TryGetTerminalsGroupById(Guid id) =>
			svc.TryGetTerminalsGroupById(id);

		/// <summary>
		/// Получить группу терминалов по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Группа терминалов</returns>
		/// <exception cref="KeyNotFoundException">Если группа терминалов не найдена</exception> 
		ITerminalsGroup IOperationService.GetTerminalsGroupById(Guid id) =>
			svc.GetTerminalsGroupById(id);

		/// <summary>
		/// Попробовать получить терминал по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Терминал или null, если терминал не найден</returns>
		ITerminal IOperationService.TryGetTerminalById(Guid id) =>
			svc.TryGetTerminalById(id);

		/// <summary>
		/// Получить терминал по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Терминал</returns>
		/// <exception cref="KeyNotFoundException">Если терминал не найден</exception> 
		ITerminal IOperationService.GetTerminalById(Guid id) =>
			svc.GetTerminalById(id);

		/// <summary>
		/// Попробовать получить концепцию по идентификатору
		/// </summary>
		IConception IOperationService.TryGetConceptionById(Guid id) =>
			svc.TryGetConceptionById(id);

		/// <summary>
		/// Получить концепцию по идентификатору
		/// </summary>
		IConception IOperationService.GetConceptionById(Guid id) =>
			svc.GetConceptionById(id);

		/// <summary>
		/// Попробовать получить торговую точку по идентификатору
		/// </summary>
		IPointOfSale IOperationService.TryGetPointOfSaleById(Guid id) =>
			svc.TryGetPointOfSaleById(id);

		/// <summary>
		/// Получить торговую точку по идентификатору
		/// </summary>
		IPointOfSale IOperationService.GetPointOfSaleById(Guid id) =>
			svc.GetPointOfSaleById(id);

		/// <summary>
		/// Попробовать получить тип заказа по идентификатору
		/// </summary>
		IOrderType IOperationService.TryGetOrderTypeById(Guid id) =>
			svc.TryGetOrderTypeById(id);

		/// <summary>
		/// Получить тип заказа по идентификатору
		/// </summary>
		IOrderType IOperationService.GetOrderTypeById(Guid id) =>
			svc.GetOrderTypeById(id);

		/// <summary>
		/// Попробовать получить товар фронта по идентификатору
		/// </summary>
		IProduct IOperationService.TryGetProductById(Guid id) =>
			svc.TryGetProductById(id);

		/// <summary>
		/// Получить товар фронта по идентификатору
		/// </summary>
		IProduct IOperationService.GetProductById(Guid id) =>
			svc.GetProductById(id);

		/// <summary>
		/// Попробовать получить группу товаров фронта по идентификатору
		/// </summary>
		IProductGroup IOperationService.TryGetProductGroupById(Guid id) =>
			svc.TryGetProductGroupById(id);

		/// <summary>
		/// Получить группу товаров фронта по идентификатору
		/// </summary>
		IProductGroup IOperationService.GetProductGroupById(Guid id) =>
			svc.GetProductGroupById(id);

		/// <summary>
		/// Попробовать получить категорию блюд фронта по идентификатору
		/// </summary>
		IProductCategory IOperationService.TryGetProductCategoryById(Guid id) =>
			svc.TryGetProductCategoryById(id);

		/// <summary>
		/// Получить категорию блюд фронта по идентификатору
		/// </summary>
		IProductCategory IOperationService.GetProductCategoryById(Guid id) =>
			svc.GetProductCategoryById(id);

		/// <summary>
		/// Попробовать получить категорию позиций фронта по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Категория позиции (null если не найдена)</returns>
		IProductItemCategory IOperationService.TryGetProductItemCategoryById(Guid id) =>
			svc.TryGetProductItemCategoryById(id);

		/// <summary>
		/// Получить категорию позиций фронта по идентификатору
		/// </summary>
		IProductItemCategory IOperationService.GetProductItemCategoryById(Guid id) =>
			svc.GetProductItemCategoryById(id);

		/// <summary>
		/// Попробовать получить шкалу весов фронта по идентификатору
		/// </summary>
		IProductScale IOperationService.TryGetProductScaleById(Guid id) =>
			svc.TryGetProductScaleById(id);

		/// <summary>
		/// Получить шкалу весов фронта по идентификатору
		/// </summary>
		IProductScale IOperationService.GetProductScaleById(Guid id) =>
			svc.GetProductScaleById(id);

		/// <summary>
		/// Попробовать получить единицу измерения фронта по идентификатору
		/// </summary>
		IMeasuringUnit IOperationService.TryGetMeasuringUnitById(Guid id) =>
			svc.TryGetMeasuringUnitById(id);

		/// <summary>
		/// Получить единицу измерения фронта по идентификатору
		/// </summary>
		IMeasuringUnit IOperationService.GetMeasuringUnitById(Guid id) =>
			svc.GetMeasuringUnitById(id);

		/// <summary>
		/// Попробовать получить размера фронта по идентификатору
		/// </summary>
		IProductSize IOperationService.TryGetProductSizeById(Guid id) =>
			svc.TryGetProductSizeById(id);

		/// <summary>
		/// Получить размера фронта по идентификатору
		/// </summary>
		IProductSize IOperationService.GetProductSizeById(Guid id) =>
			svc.GetProductSizeById(id);

		/// <summary>
		/// Попробовать получить тег фронта по идентификатору
		/// </summary>
		IProductTag IOperationService.TryGetProductTagById(Guid id) =>
			svc.TryGetProductTagById(id);

		/// <summary>
		/// Получить тег фронта по идентификатору
		/// </summary>
		IProductTag IOperationService.GetProductTagById(Guid id) =>
			svc.GetProductTagById(id);

		/// <summary>
		/// Попробовать получить группу тегов фронта по идентификатору
		/// </summary>
		IProductTagGroup IOperationService.TryGetProductTagGroupById(Guid id) =>
			svc.TryGetProductTagGroupById(id);

		/// <summary>
		/// Получить группу тегов фронта по идентификатору
		/// </summary>
		IProductTagGroup IOperationService.GetProductTagGroupById(Guid id) =>
			svc.GetProductTagGroupById(id);

		/// <summary>
		/// Получить шаблон составной позиции фронта по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор шаблона состоавной позиции</param>
		/// <returns>Схемы составных позиций</returns>
		ICompoundItemTemplate IOperationService.TryGetCompoundItemTemplateById(Guid id) =>
			svc.TryGetCompoundItemTemplateById(id);

		/// <summary>
		/// Получить шаблон составной позиции фронта по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор шаблона состоавной позиции</param>
		/// <returns>Схемы составных позиций</returns>
		ICompoundItemTemplate IOperationService.GetCompoundItemTemplateById(Guid id) =>
			svc.GetCompoundItemTemplateById(id);
		
		/// <summary>
		/// Попробовать получить тип удаления фронта по идентификатору
		/// </summary>
		IRemovalType IOperationService.TryGetRemovalTypeById(Guid id) =>
			svc.TryGetRemovalTypeById(id);

		/// <summary>
		/// Получить тип удаления фронта по идентификатору
		/// </summary>
		IRemovalType IOperationService.GetRemovalTypeById(Guid id) =>
			svc.GetRemovalTypeById(id);

		/// <summary>
		/// Попробовать получить активный заказ фронта по идентификатору
		/// </summary>
		IOrder IOperationService.TryGetOrderById(Guid id) =>
			svc.TryGetOrderById(id);

		/// <summary>
		/// Получить активный заказ фронта по идентификатору
		/// </summary>
		IOrder IOperationService.GetOrderById(Guid id) =>
			svc.GetOrderById(id);

		/// <summary>
		/// Попробовать получить активную доставку фронта по идентификатору
		/// </summary>
		IDeliveryOrder IOperationService.TryGetDeliveryOrderById(Guid id) =>
			svc.TryGetDeliveryOrderById(id);

		/// <summary>
		/// Получить активную доставку фронта по идентификатору
		/// </summary>
		IDeliveryOrder IOperationService.GetDeliveryOrderById(Guid id) =>
			svc.GetDeliveryOrderById(id);

		/// <summary>
		/// Попробовать получить тип места приготовления по идентификатору
		/// </summary>
		ICookingPlaceType IOperationService.TryGetCookingPlaceTypeById(Guid id) =>
			svc.TryGetCookingPlaceTypeById(id);

		/// <summary>
		/// Получить тип места приготовления по идентификатору
		/// </summary>
		ICookingPlaceType IOperationService.GetCookingPlaceTypeById(Guid id) =>
			svc.GetCookingPlaceTypeById(id);

		/// <summary>
		/// Попробовать получить ценовую категорию по идентификатору
		/// </summary>
		IPriceCategory IOperationService.TryGetPriceCategoryById(Guid id) =>
			svc.TryGetPriceCategoryById(id);

		/// <summary>
		/// Получить ценовую категорию по идентификатору
		/// </summary>
		IPriceCategory IOperationService.GetPriceCategoryById(Guid id) =>
			svc.GetPriceCategoryById(id);

		/// <summary>
		/// Попробовать получить тип скидки по идентификатору
		/// </summary>
		IDiscountType IOperationService.TryGetDiscountTypeById(Guid id) =>
			svc.TryGetDiscountTypeById(id);

		/// <summary>
		/// Получить тип скидки по идентификатору
		/// </summary>
		IDiscountType IOperationService.GetDiscountTypeById(Guid id) =>
			svc.GetDiscountTypeById(id);

		/// <summary>
		/// Попробовать получить дисконтную карту по идентификатору
		/// </summary>
		IDiscountCard IOperationService.TryGetDiscountCardById(Guid id) =>
			svc.TryGetDiscountCardById(id);

		/// <summary>
		/// Получить дисконтную карту по идентификатору
		/// </summary>
		IDiscountCard IOperationService.GetDiscountCardById(Guid id) =>
			svc.GetDiscountCardById(id);

		/// <summary>
		/// Попробовать получить кухонный заказ по идентификатору
		/// </summary>
		IKitchenOrder IOperationService.TryGetKitchenOrderById(Guid id) =>
			svc.TryGetKitchenOrderById(id);

		/// <summary>
		/// Получить кухонный заказ по идентификатору
		/// </summary>
		IKitchenOrder IOperationService.GetKitchenOrderById(Guid id) =>
			svc.GetKitchenOrderById(id);

		/// <summary>
		/// Попробовать получить список складских запасов по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Список складских запасов или null, если список не найден</returns>
		IProductStocksList IOperationService.TryGetProductStocksListById(Guid id) =>
			svc.TryGetProductStocksListById(id);

		/// <summary>
		/// Получить список складских запасов по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Список складских запасов</returns>
		/// <exception cref="KeyNotFoundException">Если список не найден</exception> 
		IProductStocksList IOperationService.GetProductStocksListById(Guid id) =>
			svc.GetProductStocksListById(id);

		/// <summary>
		/// Попробовать получить причину отмены доставки по идентификатору
		/// </summary>
		IDeliveryCancelCause IOperationService.TryGetDeliveryCancelCauseById(Guid id) =>
			svc.TryGetDeliveryCancelCauseById(id);

		/// <summary>
		/// Получить причину отмены доставки по идентификатору
		/// </summary>
		IDeliveryCancelCause IOperationService.GetDeliveryCancelCauseById(Guid id) =>
			svc.GetDeliveryCancelCauseById(id);

		/// <summary>
		/// Попробовать получить активную бронь по идентификатору
		/// </summary>
		IReserve IOperationService.TryGetReserveById(Guid id) =>
			svc.TryGetReserveById(id);

		/// <summary>
		/// Получить активную бронь по идентификатору
		/// </summary>
		IReserve IOperationService.GetReserveById(Guid id) =>
			svc.GetReserveById(id);

		/// <summary>
		/// Попробовать получить регион по идентификатору
		/// </summary>
		IRegion IOperationService.TryGetRegionById(Guid id) =>
			svc.TryGetRegionById(id);

		/// <summary>
		/// Получить регион по идентификатору
		/// </summary>
		IRegion IOperationService.GetRegionById(Guid id) =>
			svc.GetRegionById(id);

		/// <summary>
		/// Попробовать получить города по идентификатору
		/// </summary>
		ICity IOperationService.TryGetCityById(Guid id) =>
			svc.TryGetCityById(id);

		/// <summary>
		/// Получить город по идентификатору
		/// </summary>
		ICity IOperationService.GetCityById(Guid id) =>
			svc.GetCityById(id);

		/// <summary>
		/// Попробовать получить улицу по идентификатору
		/// </summary>
		IStreet IOperationService.TryGetStreetById(Guid id) =>
			svc.TryGetStreetById(id);

		/// <summary>
		/// Получить улицу по идентификатору
		/// </summary>
		IStreet IOperationService.GetStreetById(Guid id) =>
			svc.GetStreetById(id);

		/// <summary>
		/// Попробовать получить клиента по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Клиент или null, если клиент не найден</returns>
		IClient IOperationService.TryGetClientById(Guid id) =>
			svc.TryGetClientById(id);

		/// <summary>
		/// Получить клиента по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Клиент </returns>
		/// <exception cref="KeyNotFoundException">Если клиент не найден</exception> 
		IClient IOperationService.GetClientById(Guid id) =>
			svc.GetClientById(id);

		/// <summary>
		/// Попробовать получить источник продаж по идентификатору
		/// </summary>
		IMarketingSource IOperationService.TryGetMarketingSourceById(Guid id) =>
			svc.TryGetMarketingSourceById(id);

		/// <summary>
		/// Получить источник продаж по идентификатору
		/// </summary>
		IMarketingSource IOperationService.GetMarketingSourceById(Guid id) =>
			svc.GetMarketingSourceById(id);

		/// <summary>
		/// Попробовать получить пункт анкетирования по идентификатору
		/// </summary>
		ISurveyItem IOperationService.TryGetSurveyItemById(Guid id) =>
			svc.TryGetSurveyItemById(id);

		/// <summary>
		/// Получить пункт анкетирования по идентификатору
		/// </summary>
		ISurveyItem IOperationService.GetSurveyItemById(Guid id) =>
			svc.GetSurveyItemById(id);

		/// <summary>
		/// Попробовать получить тип оплаты по идентификатору
		/// </summary>
		IPaymentType IOperationService.TryGetPaymentTypeById(Guid id) =>
			svc.TryGetPaymentTypeById(id);

		/// <summary>
		/// Получить тип оплаты по идентификатору
		/// </summary>
		IPaymentType IOperationService.GetPaymentTypeById(Guid id) =>
			svc.GetPaymentTypeById(id);

		/// <summary>
		/// Попробовать получить категорию налогов по идентификатору
		/// </summary>
		ITaxCategory IOperationService.TryGetTaxCategoryById(Guid id) =>
			svc.TryGetTaxCategoryById(id);

		/// <summary>
		/// Получить категорию налогов по идентификатору
		/// </summary>
		ITaxCategory IOperationService.GetTaxCategoryById(Guid id) =>
			svc.GetTaxCategoryById(id);

		/// <summary>
		/// Попробовать получить кассу по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Касса или null, если касса не найдена</returns>
		ICashRegisterInfo IOperationService.TryGetCashRegisterInfoById(Guid id) =>
			svc.TryGetCashRegisterInfoById(id);

		/// <summary>
		/// Получить кассу по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Касса </returns>
		/// <exception cref="KeyNotFoundException">Если касса не найдена</exception> 
		ICashRegisterInfo IOperationService.GetCashRegisterInfoById(Guid id) =>
			svc.GetCashRegisterInfoById(id);

		/// <summary>
		/// Попробовать получить печатающее устройство по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Печатающее устройство или null, если печатающее устройство не найдено</returns>
		IPrintingDeviceInfo IOperationService.TryGetPrintingDeviceInfoById(Guid id) =>
			svc.TryGetPrintingDeviceInfoById(id);

		/// <summary>
		/// Получить печатающее устройство по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>печатающее устройство</returns>
		/// <exception cref="KeyNotFoundException">Если печатающее устройство не найдено</exception> 
		IPrintingDeviceInfo IOperationService.GetPrintingDeviceInfoById(Guid id) =>
			svc.GetPrintingDeviceInfoById(id);

		/// <summary>
		/// Попробовать получить кассовую смену по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Кассовую смену или null, если кассовая смена не найдена</returns>
		ICafeSession IOperationService.TryGetCafeSessionById(Guid id) =>
			svc.TryGetCafeSessionById(id);

		/// <summary>
		/// Получить кассовую смену по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>кассовую смену</returns>
		/// <exception cref="KeyNotFoundException">Если кассовая смена не найдена</exception> 
		ICafeSession IOperationService.GetCafeSessionById(Guid id) =>
			svc.GetCafeSessionById(id);

		/// <summary>
		/// Попробовать получить команду официантов по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>команду официантов или null, если команда официантов не найдена</returns>
		IWaiterTeam IOperationService.TryGetWaiterTeamById(Guid id) =>
			svc.TryGetWaiterTeamById(id);

		/// <summary>
		/// Получить команду официантов по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>команду официантов</returns>
		/// <exception cref="KeyNotFoundException">Если команда официантов не найдена</exception> 
		IWaiterTeam IOperationService.GetWaiterTeamById(Guid id) =>
			svc.GetWaiterTeamById(id);

		/// <summary>
		/// Попробовать получить документ по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>документ или null, если документ не найден</returns>
		IDocument IOperationService.TryGetDocumentById(Guid id) =>
			svc.TryGetDocumentById(id);

		/// <summary>
		/// Получить документ по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>документ</returns>
		/// <exception cref="KeyNotFoundException">Если документ не найден</exception> 
		IDocument IOperationService.GetDocumentById(Guid id) =>
			svc.GetDocumentById(id);

		/// <summary>
		/// Попробовать получить схему отображения секции ресторана по секции
		/// </summary>
		ISectionSchema IOperationService.TryGetSectionSchemaByRestaurantSection(IRestaurantSection restaurantSection) =>
			svc.TryGetSectionSchemaByRestaurantSection(restaurantSection);

		/// <summary>
		/// Попробовать получить родительскую группу для товара
		/// </summary>
		IProductGroup IOperationService.TryGetParentByProduct(IProduct product) =>
			svc.TryGetParentByProduct(product);

		/// <summary>
		/// Получить секции, для которых данный товар включен в меню
		/// </summary>
		/// <returns>все секции данного товара</returns>
		/// <exception cref="KeyNotFoundException">Если товар не найден</exception> 
		IReadOnlyList<IRestaurantSection> IOperationService.GetIncludedInMenuSectionsByProduct(IProduct product) =>
			svc.GetIncludedInMenuSectionsByProduct(product);

		/// <summary>
		/// Попробовать получить секции, для которых данный товар включен в меню
		/// </summary>
		/// <param name="product">Товар</param>
		/// <returns>Все секции данного товара или null, если товар не найден</returns>
		IReadOnlyList<IRestaurantSection> IOperationService.TryGetIncludedInMenuSectionsByProduct(IProduct product) =>
			svc.TryGetIncludedInMenuSectionsByProduct(product);

		/// <summary>
		/// Получить размеры, которые были отключены для товара
		/// </summary>
		/// <param name="product">Товар</param>
		/// <returns>Все отключёные размеры для товара</returns>
		/// <exception cref="KeyNotFoundException">Если товар не найден</exception> 
		IReadOnlyList<IProductSize> IOperationService.GetDisabledSizesByProduct(IProduct product) =>
			svc.GetDisabledSizesByProduct(product);

		/// <summary>
		/// Попробовать получить размеры, которые были отключены для товара
		/// </summary>
		/// <param name="product">Товар</param>
		/// <returns>Все отключёные размеры для товара или null, если товар не найден</returns>
		IReadOnlyList<IProductSize> IOperationService.TryGetDisabledSizesByProduct(IProduct product) =>
			svc.TryGetDisabledSizesByProduct(product);

		/// <summary>
		/// Получить модификаторы (шаблонные) товара фронта
		/// </summary>
		/// <param name="product">Товар</param>
		/// <returns>Все модификаторы товара фронта</returns>
		/// <exception cref="KeyNotFoundException">Если товар не найден</exception> 
		IReadOnlyList<ITemplatedModifierParams> IOperationService.GetTemplatedModifiersParamsByProduct(IProduct product) =>
			svc.GetTemplatedModifiersParamsByProduct(product);

		/// <summary>
		/// Попробовать получить модификаторы (шаблонные) товара фронта
		/// </summary>
		/// <param name="product">Товар</param>
		/// <returns>Все модификаторы товара товара фронта или null, если товар не найден</returns>
		IReadOnlyList<ITemplatedModifierParams> IOperationService.TryGetTemplatedModifiersParamsByProduct(IProduct product) =>
			svc.TryGetTemplatedModifiersParamsByProduct(product);

		/// <summary>
		/// Попробовать получить родительскую группу для группы товаров
		/// </summary>
		IProductGroup IOperationService.TryGetParentByProductGroup(IProductGroup productGroup) =>
			svc.TryGetParentByProductGroup(productGroup);

		/// <summary>
		/// Получить все товары группы товаров
		/// </summary>
		/// <returns>Все товары данной группы товаров</returns>
		/// <exception cref="KeyNotFoundException">Если группа товаров не найдена</exception> 
		IReadOnlyList<IProduct> IOperationService.GetChildProductsByProductGroup(IProductGroup productGroup) =>
			svc.GetChildProductsByProductGroup(productGroup);

		/// <summary>
		/// Попробовать получить все товары группы товаров
		/// </summary>
		/// <param name="productGroup">Группа товаров</param>
		/// <returns>Все товары данной группы товаров или null, если группа товаров не найдена</returns>
		IReadOnlyList<IProduct> IOperationService.TryGetChildProductsByProductGroup(IProductGroup productGroup) =>
			svc.TryGetChildProductsByProductGroup(productGroup);

		/// <summary>
		/// Получить все группы товаров группы товаров
		/// </summary>
		/// <returns>Все группы товаров данной группы товаров фронта</returns>
		/// <exception cref="KeyNotFoundException">Если группа товаров не найдена</exception> 
		IReadOnlyList<IProductGroup> IOperationService.GetChildGroupsByProductGroup(IProductGroup productGroup) =>
			svc.GetChildGroupsByProductGroup(productGroup);

		/// <summary>
		/// Попробовать получить все группы товаров группы товаров
		/// </summary>
		/// <param name="productGroup">Группа товаров</param>
		/// <returns>Все группы товаров данной группы товаров или null, если группа товаров не найдена</returns>
		IReadOnlyList<IProductGroup> IOperationService.TryGetChildGroupsByProductGroup(IProductGroup productGroup) =>
			svc.TryGetChildGroupsByProductGroup(productGroup);

		/// <summary>
		/// Привязка типов по умолчанию: восстанавливает из потока только ожидаемый тип и отклоняет любой другой
		/// </summary>
		private sealed class ExpectedTypeBinder : SerializationBinder
		{
			/// <summary>
			/// The single type whose full name this binder will resolve.
			/// </summary>
			private readonly Type expectedType;

			/// <summary>
			/// expectedType is marked [NotNull] but not checked. Both call sites in this class pass
			/// typeof of a type parameter, which is never null.
			/// </summary>
			public ExpectedTypeBinder([NotNull] Type expectedType)
			{
				this.expectedType = expectedType;
			}

			/// <summary>
			/// BinaryFormatter calls this for the type names it reads. assemblyName is ignored, so
			/// the same full type name from any assembly or version is accepted. For example, with
			/// expectedType named MyNs.Reply, typeName MyNs.Reply resolves and MyNs.Other throws.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				// Uses ordinal string comparison against Type.FullName. For a generic
				// expectedType, FullName embeds assembly-qualified type arguments, so the name in
				// the stream must match that text exactly.
				if (typeName != expectedType.FullName)
					throw new SerializationException($"Type {typeName} is not expected, only {expectedType.FullName} is.");
				// Returns expectedType itself rather than a type looked up from assemblyName, so
				// the object is built with the already loaded type.
				return expectedType;
			}
		}

		/// <summary>
		/// Помощник для регистрации callback-функций. Регистрирует гарантированное отключение callback-функций в дочерних доменах при освобождении
		/// </summary>
		private sealed class DisposableSubscription : IDisposable
		{
			/// <summary>
			/// The remotable wrappers disposed after the subscription. params lets call sites pass
			/// a single wrapper without building an array.
			/// </summary>
			private readonly DisconnectableMarshalByRefObject[] callbackWrappers;

			/// <summary>
			/// svc's handle for the registration, released before any wrapper.
			/// </summary>
			private readonly IDisposable subscription;

			/// <summary>
			/// Bundles one svc registration with the wrappers that must outlive it but not outlast
			/// it.
			/// </summary>
			public DisposableSubscription([NotNull] IDisposable subscription, [NotNull] params DisconnectableMarshalByRefObject[] callbackWrappers)
			{
				// Both checks run before either field is set, so no half-built instance is ever
				// returned.
				if (subscription == null) throw new ArgumentNullException("subscription");
				if (callbackWrappers == null) throw new ArgumentNullException("callbackWrappers");
				this.subscription = subscription;
				this.callbackWrappers = callbackWrappers;
			}

			public void Dispose()
			{
				// The registration is withdrawn before its wrappers are disposed. If
				// subscription.Dispose throws, the loop below is not reached.
				subscription.Dispose();
				// Wrappers are disposed in array order. Each call site in this class passes
				// exactly one.
				foreach (var w in callbackWrappers)
				{
					w.Dispose();
				}
			}
		}
	}
}
