/*
 * Unit tests check that PluginContextService forwards each of its methods to one of three
 * collaborators: an operations service, a plugin integration service or a notification service.
 * Each test verifies that the forwarded call happens exactly once with the same arguments. The
 * test-class constructor first creates a PluginContext through its non-public constructor and
 * stores it in that type's private static field. It then overwrites the service's private static
 * Operations, Integration and Notifications fields with Moq mocks, and only then creates the
 * service under test. All of this is static state, so each test depends on the constructor having
 * reset it first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Reflection;
using AutoFixture;
using FluentAssertions;
using Moq;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Cheques;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.UI;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel with each other. That matters here
    /// because every test overwrites the same static fields on PluginContext and
    /// PluginContextService.
    /// </summary>
    [Collection(FrontApi.FrontApiCollection.Name)]
    public sealed class PluginContextServiceTests
    {
        /// <summary>
        /// Supplies arbitrary enum values for the status tests. Any value works, because each test
        /// verifies with the same value it passed.
        /// </summary>
        private readonly IFixture _fixture;
        private readonly Mock<IOperationService> _operationServiceMock;
        private readonly Mock<IPluginIntegrationService> _pluginIntegrationServiceMock;
        private readonly Mock<INotificationService> _notificationServiceMock;
        /// <summary>
        /// Created after the static fields hold the mocks, so every call it forwards lands on the
        /// mocks of the current test.
        /// </summary>
        private readonly PluginContextService _sut;

        /// <summary>
        /// One shared instance is passed to the service and then used in the verification. Moq
        /// compares constant arguments with Equals, so passing the same reference guarantees a
        /// match.
        /// </summary>
        private readonly ExternalDataItem _externalDataItem = new ExternalDataItem("value", true);

        /// <summary>
        /// xUnit builds a new instance of this class for every test, so this runs again before each
        /// test and gives it fresh mocks with no recorded calls.
        /// </summary>
        public PluginContextServiceTests()
        {
            // The PluginContext singleton is installed before anything else, so it is in place
            // before the static fields are set and the service is constructed.
            InitializePluginContext();

            _fixture = new Fixture();
            _operationServiceMock = new Mock<IOperationService>();
            _pluginIntegrationServiceMock = new Mock<IPluginIntegrationService>();
            _notificationServiceMock = new Mock<INotificationService>();

            SetupPluginContextServiceStaticFields();
            _sut = new PluginContextService();
        }

        /// <summary>
        /// The fields are looked up by exact name as private statics, and null is the target
        /// because they are static. If a field were renamed, GetField would return null and
        /// SetValue would throw NullReferenceException, failing every test in the constructor.
        /// </summary>
        private void SetupPluginContextServiceStaticFields()
        {
            var type = typeof(PluginContextService);
            type
               .GetField("Operations", BindingFlags.NonPublic | BindingFlags.Static)
               .SetValue(null, _operationServiceMock.Object);
            type
               .GetField("Integration", BindingFlags.NonPublic | BindingFlags.Static)
               .SetValue(null, _pluginIntegrationServiceMock.Object);
            type
               .GetField("Notifications", BindingFlags.NonPublic | BindingFlags.Static)
               .SetValue(null, _notificationServiceMock.Object);
        }

        /// <summary>
        /// The PluginContext constructor is found by exact parameter types (IServiceProvider,
        /// Action, ILog) among non-public instance constructors. If that signature changes,
        /// GetConstructor returns null and the Invoke call throws.
        /// </summary>
        private static void InitializePluginContext()
        {
            var serviceProviderStub = new Mock<IServiceProvider>().Object;
            // An empty delegate fills the Action parameter, so invoking it has no effect.
            var shutdownAction = new Action(() => { });
            var logStub = new Mock<ILog>().Object;

            var ctor = typeof(PluginContext).GetConstructor(
                BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] {typeof(IServiceProvider), typeof(Action), typeof(ILog)}, null);

            var ctx = (PluginContext) ctor.Invoke(new object[] {serviceProviderStub, shutdownAction, logStub});

            // The new context is written into the private static field named instance, replacing
            // whatever a previous test stored there.
            var field = typeof(PluginContext).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            field.SetValue(null, ctx);
        }

        [Fact]
        public void
            AddButtonToPluginsMenu_CallsOperationsOnce()
        {
            var caption = "cap";
            _sut.AddButtonToPluginsMenu(caption, _ => { });
            // The callback is matched with It.IsAny, so only the caption is compared exactly. The
            // expected delegate type is Action<(IViewManager, IReceiptPrinter)>, a tuple of view
            // manager and receipt printer.
            _operationServiceMock.Verify(o => o.AddButtonToPluginsMenu(caption, It.IsAny<Action<(IViewManager, IReceiptPrinter)>>()), Times.Once);
        }

        [Fact]
        public void
            AddButtonToWindowsServiceMenu_CallsOperationsOnce()
        {
            var caption = "cap2";
            _sut.AddButtonToWindowsServiceMenu(caption, _ => { });
            // For this menu the callback type is Action<IViewManager>, and again only the caption
            // is matched exactly.
            _operationServiceMock.Verify(o => o.AddButtonToWindowsServiceMenu(caption, It.IsAny<Action<IViewManager>>()), Times.Once);
        }

        [Fact]
        public void
            AddOrUpdateKitchenOrderExternalData_ByGuid_CallsOperationsOnce()
        {
            var id = Guid.NewGuid();
            var key = "key";
            _sut.AddOrUpdateKitchenOrderExternalData(id, key, _externalDataItem);
            _operationServiceMock.Verify(o => o.AddOrUpdateKitchenOrderExternalData(id, key, _externalDataItem), Times.Once);
        }

        [Fact]
        public void
            AddOrUpdateKitchenOrderExternalData_ByOrder_CallsOperationsOnce()
        {
            // Mock.Of gives a bare IKitchenOrder whose reference is reused in the verification.
            // This distinguishes the by-order overload from the by-Guid one above.
            var order = Mock.Of<IKitchenOrder>();
            var key = "key";
            _sut.AddOrUpdateKitchenOrderExternalData(order, key, _externalDataItem);
            _operationServiceMock.Verify(o => o.AddOrUpdateKitchenOrderExternalData(order, key, _externalDataItem), Times.Once);
        }

        [Fact]
        public void
            ChangeKitchenOrderItemsProcessingStatus_CallsOperationsOnce()
        {
            // AutoFixture picks an enum member; the test does not depend on which one.
            var status = _fixture.Create<KitchenOrderItemProcessingStatus>();
            var cookingItems = new List<IKitchenOrderCookingItem>();
            var modifiers = new List<IKitchenOrderModifierItem>();
            var id = Guid.NewGuid();

            _sut.ChangeKitchenOrderItemsProcessingStatus(id,
                cookingItems,
                modifiers,
                status);

            // The verification uses the same list and status references that were passed in, so
            // only unchanged forwarding of these objects satisfies it.
            _operationServiceMock.Verify(o => o.ChangeKitchenOrderItemsProcessingStatus(id, cookingItems, modifiers, status), Times.Once);
        }

        [Fact]
        public void
            CreateEditSession_CallsOperationsOnce()
        {
            _sut.CreateEditSession();
            _operationServiceMock.Verify(o => o.CreateEditSession(), Times.Once);
        }

        [Fact]
        public void
            GetDataStorageDirectoryPath_CallsIntegrationOnce()
        {
            // This test alone checks the integration mock rather than the operations mock.
            _sut.GetDataStorageDirectoryPath();
            _pluginIntegrationServiceMock.Verify(i => i.GetDataStorageDirectoryPath(), Times.Once);
        }

        [Fact]
        public void
            GetExternalNotificationSubscription_CallsOperationsOnce()
        {
            var subscriptionName = "sub";
            _sut.GetExternalNotificationSubscription(subscriptionName);
            _operationServiceMock.Verify(o => o.GetExternalNotificationSubscription(subscriptionName), Times.Once);
        }

        [Fact]
        public void
            GetKitchenOrderById_CallsOperationsOnce()
        {
            var id = Guid.NewGuid();
            _sut.GetKitchenOrderById(id);
            _operationServiceMock.Verify(o => o.GetKitchenOrderById(id), Times.Once);
        }

        [Fact]
        public void
            GetKitchenOrders_CallsOperationsOnce()
        {
            var includeExternalData = true;
            _sut.GetKitchenOrders(includeExternalData);
            _operationServiceMock.Verify(o => o.GetKitchenOrders(includeExternalData), Times.Once);
        }

        [Fact]
        public void
            GetOrderById_CallsOperationsOnce()
        {
            var id = Guid.NewGuid();
            _sut.GetOrderById(id);
            _operationServiceMock.Verify(o => o.GetOrderById(id), Times.Once);
        }

        [Fact]
        public void
            InvokeExternalNotification_CallsOperationsOnce()
        {
            var subscriptionName = "svc";
            var notificationData = "data";
            // The names list is set up to contain subscriptionName before invoking. The
            // verification then expects the invocation to reach the operations service with the
            // same name and data.
            _operationServiceMock
               .Setup(os => os.GetAllExternalNotificationsNames())
               .Returns(new List<string> { subscriptionName });

            _sut.InvokeExternalNotification(subscriptionName, notificationData);
            _operationServiceMock.Verify(o => o.InvokeExternalNotification(subscriptionName, notificationData), Times.Once);
        }

        [Fact]
        public void
            SetKitchenOrderProcessingStatus_ByGuid_CallsOperationsOnce()
        {
            var status = _fixture.Create<KitchenOrderProcessingStatus>();
            var kitchenOrderId = Guid.NewGuid();
            _sut.SetKitchenOrderProcessingStatus(kitchenOrderId, status);
            _operationServiceMock.Verify(o => o.SetKitchenOrderProcessingStatus(kitchenOrderId, status), Times.Once);
        }

        [Fact]
        public void
            SetKitchenOrderProcessingStatus_ByOrder_CallsOperationsOnce()
        {
            var order = Mock.Of<IKitchenOrder>();
            var status = _fixture.Create<KitchenOrderProcessingStatus>();
            _sut.SetKitchenOrderProcessingStatus(order, status);
            _operationServiceMock.Verify(o => o.SetKitchenOrderProcessingStatus(order, status), Times.Once);
        }

        [Fact]
        public void
            SubscribeKitchenOrderChangedEvent_CallsNotificationsOnce()
        {
            var observableMock = new Mock<IObservable<EntityChangedEventArgs<IKitchenOrder>>>();
            // The property getter is set up to return a mock observable. The check then counts
            // Subscribe calls made on the observable that KitchenOrderChanged returns, not on the
            // service itself.
            _notificationServiceMock.SetupGet(ns => ns.KitchenOrderChanged).Returns(observableMock.Object);
            _sut.SubscribeKitchenOrderChangedEvent(Mock.Of<IObserver<EntityChangedEventArgs<IKitchenOrder>>>());
            // It.IsAny accepts any observer, so the test checks that a subscription happened, not
            // which observer object was passed.
            _notificationServiceMock.Verify(n => n.KitchenOrderChanged.Subscribe(It.IsAny<IObserver<EntityChangedEventArgs<IKitchenOrder>>>()), Times
               .Once);
        }

        [Fact]
        public void
            SubscribeOrderChangedEvent_CallsNotificationsOnce()
        {
            var observableMock = new Mock<IObservable<EntityChangedEventArgs<IOrder>>>();
            // This follows the same pattern as the kitchen-order test above, but for the
            // OrderChanged observable and IOrder observers.
            _notificationServiceMock.SetupGet(ns => ns.OrderChanged).Returns(observableMock.Object);
            _sut.SubscribeOrderChangedEvent(Mock.Of<IObserver<EntityChangedEventArgs<IOrder>>>());
            _notificationServiceMock.Verify(n => n.OrderChanged.Subscribe(It.IsAny<IObserver<EntityChangedEventArgs<IOrder>>>()), Times
               .Once);
        }

        [Fact]
        public void
            TryGetKitchenOrderByOrder_CallsOperationsOnce()
        {
            // A bare IOrder mock is used only as an identity to match in the verification.
            var order = new Mock<IOrder>().Object;
            _sut.TryGetKitchenOrderByOrder(order);
            _operationServiceMock.Verify(o => o.TryGetKitchenOrderByOrder(order), Times.Once);
        }

        [Fact]
        public void
            TryGetKitchenOrderExternalDataByKey_ByOrder_CallsOperationsOnce()
        {
            var key = "key";
            var order = new Mock<IKitchenOrder>().Object;
            // The kitchen-order overload is tested here; the Guid overload below passes an id with
            // the same key.
            _sut.TryGetKitchenOrderExternalDataByKey(order, key);
            _operationServiceMock.Verify(o => o.TryGetKitchenOrderExternalDataByKey(order, key), Times.Once);
        }

        [Fact]
        public void
            TryGetKitchenOrderExternalDataByKey_ByGuid_CallsOperationsOnce()
        {
            var key = "key";
            var id = Guid.NewGuid();
            _sut.TryGetKitchenOrderExternalDataByKey(id, key);
            _operationServiceMock.Verify(o => o.TryGetKitchenOrderExternalDataByKey(id, key), Times.Once);
        }

        [Fact]
        public void
            TryGetOrderById_CallsOperationsOnce()
        {
            var id = Guid.NewGuid();
            _sut.TryGetOrderById(id);
            _operationServiceMock.Verify(o => o.TryGetOrderById(id), Times.Once);
        }

        [Fact]
        public void
            GetProductTagGroups_CallsOperationsOnce()
        {
            _sut.GetProductTagGroups();
            _operationServiceMock.Verify(o => o.GetProductTagGroups(), Times.Once);
        }

        [Fact]
        public void
            TryGetDishPrinter_CallsOperationsOnce()
        {
            // Null and false are passed straight through, and Moq matches null constant arguments
            // by equality, so this verifies that a null product is forwarded as-is.
            _sut.TryGetDishPrinter(null, false);
            _operationServiceMock.Verify(o => o.TryGetDishPrinter(null, false), Times.Once);
        }

        [Fact]
        public void
            GetRestaurantSectionById_CallsOperationsOnce()
        {
            var id = Guid.NewGuid();
            _sut.GetRestaurantSectionById(id);
            _operationServiceMock.Verify(o => o.GetRestaurantSectionById(id), Times.Once);
        }

        [Fact]
        public void
            Print_CallsOperationsOnce()
        {
            var printerQueueRef = new Mock<IPrinterQueueRef>().Object;
            // A fresh Document is compared by reference in the verification, together with the
            // same printer queue and the true flag.
            var document = new Document();
            _sut.Print(printerQueueRef, document, true);
            _operationServiceMock.Verify(o => o.Print(printerQueueRef, document, true), Times.Once);
        }

        [Fact]
        public void
            SubscribeToExternalNotification_CallsOperationsOnce()
        {
            var subName = "ext";

            // Every name lookup returns a mock observable, so SubscribeToExternalNotification has
            // an object to subscribe the callback to. Only the lookup by subName is verified, not
            // the subscription.
            _operationServiceMock
               .Setup(os => os.GetExternalNotificationSubscription(It.IsAny<string>()))
               .Returns(new Mock<IObservable<string>>().Object);

            _sut.SubscribeToExternalNotification(subName, _ => { });
            _operationServiceMock.Verify(o => o.GetExternalNotificationSubscription(subName), Times.Once);
        }

        [Fact]
        public void
            GetHostTerminalSettings_CallsOperationsOnce()
        {
            _sut.GetHostTerminalSettings();
            _operationServiceMock.Verify(o => o.GetHostTerminalSettings(), Times.Once);
        }

        [Fact]
        public void
            Shutdown_DoesNotThrow()
        {
            // Record.Exception runs the call and returns any exception it throws, or null if none.
            // Asserting null therefore means Shutdown completed with the mocked collaborators and
            // the context created in the constructor.
            var ex = Record.Exception(() => _sut.Shutdown("reason"));
            Assert.Null(ex);
        }
    }
}
