/*
 * Unit tests for PrintService, which is built over Moq mocks of its eight dependencies and driven
 * through PrintOrder with hand-made event, bump, order, queue and terminal routing contexts. Each
 * test fixes one terminal's PrintingStatus, section and printer in a PluginConfiguration, wires
 * the context service to return sections, a dish printer and tag groups, and then counts Print
 * calls on the context service. PrintOrder returns the five contexts as a tuple, and every test
 * checks that they come back unchanged. The last test raises ConfigurationChanged in the middle of
 * printing to check which queue name reaches the spec-grill document.
 */
using AutoFixture;
using AutoFixture.AutoMoq;
using AutoFixture.Xunit2;
using FluentAssertions;
using FluentAssertions.Execution;
using Moq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Models;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Balancer;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Routing;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Entities;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Repositories.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Metrics.Contracts;
using Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Queue = Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Queue;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services
{
    /// <summary>
    /// xUnit creates a new instance of this class for each test, so the mocks below and the setups
    /// made in the constructor are fresh in every test and cannot leak Print counts between tests.
    /// </summary>
    public sealed class PrintServiceTests
    {
        /// <summary>
        /// Both generator setups return this string for any arguments, so the tests check only
        /// whether and how often Print is called, not what the document contains.
        /// </summary>
        private const string DocumentString = "<template>Test template.</template>";
        /// <summary>
        /// Create_QueueGroups gives the only queue this name, and the configuration-change test
        /// expects this exact name in GenerateSpecGrillDocument.
        /// </summary>
        private const string QueueName = "TestName";
        /// <summary>
        /// Shared by the spec-grill terminals and the item slip, so the repository lookup in the
        /// already-printed test uses the same key the terminal carries.
        /// </summary>
        private const string TerminalCode = "TerminalCode";
        /// <summary>
        /// Returned by the hash service mock and stored on the slip, so in the already-printed test
        /// the current item hash equals the saved one.
        /// </summary>
        private const string Hash = "SomeHash";

        /// <summary>
        /// Assigned in each test only after that test's configuration, sections and printer have
        /// been arranged.
        /// </summary>
        private IPrintService _sut;

        private readonly Mock<IPrintDocumentGenerator> _printDocumentGeneratorMock = new Mock<IPrintDocumentGenerator>();
        private readonly Mock<IPluginLogger> _loggerMock = new Mock<IPluginLogger>();
        private readonly Mock<IPluginContextService> _pluginContextServiceMock = new Mock<IPluginContextService>();
        private readonly Mock<IExternalDataManager> _externalDataManagerMock = new Mock<IExternalDataManager>();
        private readonly Mock<IHashService> _hashServiceMock = new Mock<IHashService>();
        /// <summary>
        /// Comes from the shared helper rather than a bare mock, so the service gets whatever
        /// default metric setup the helper provides.
        /// </summary>
        private readonly Mock<IMetricProvider> _metricProviderMock = MockHelper.GetDefaultMetricProviderMock();
        private readonly Mock<IOrderItemSlipRepository> _printedItemRepositoryMock = new Mock<IOrderItemSlipRepository>();
        private readonly Mock<IConfigurationManager> _configurationManagerMock = new Mock<IConfigurationManager>();
        /// <summary>
        /// Tag groups and document generation are the same for every test, so they are set up here
        /// and not repeated in each Arrange block.
        /// </summary>
        public PrintServiceTests()
        {
            Setup_TagGroups(); // Мокаем ответы при получении тегов
            Setup_PrintDocumentGenerator(); // Мокаем генератор документов
        }

        /// <summary>
        /// Pick-list case where the terminal names its printing section: the bump carries the
        /// terminal's code and the section has a dish printer, so exactly one Print is expected.
        /// </summary>
        [Fact]
        public void PrintOrder_SelectedSectionToPrintAndBumpedByExpo_ShouldPrintPickList()
        {
            // Arrange
            var section1Id = Guid.NewGuid();
            var sectionInTerminal = Create_Section(section1Id); // Создаем ресторанную секцию
            // Passing section1Id as PrintingSection links the terminal to the only section
            // returned by Setup_Sections.
            var terminal = Create_Terminal(PrintingStatus.PickList, section1Id); // Создаем терминал с печатью в Pick List
            var terminals = new List<Terminal> { terminal };
            // ShowQueueCodes is filled by AutoFixture; its first code is reused for the queue
            // group and the queue context so the configuration and the order agree on one queue.
            var queueCode = terminal.OrdersPredicate.ShowQueueCodes.FirstOrDefault();
            var queueGroups = Create_QueueGroups(queueCode);
            var configResponse = Create_KdsConfigResponse(terminals, queueGroups);
            // The configuration mock returns this object for every GetConfiguration call made in
            // this test.
            var pluginConfiguration = PluginConfiguration.CreateFrom(configResponse);
            _configurationManagerMock.Setup(c => c.GetConfiguration()).Returns(pluginConfiguration);
            var kitchenOrder = Create_KitchenOrder();
            // Create_Terminal is not given a code here, so terminal.Code is null and the bump and
            // the routing context both carry that same null code.
            var bumpContext = Create_BumpContext(kitchenOrder.BaseOrderId, terminal.Code);
            var terminalRoutingContext = Create_TerminalRoutingContext(terminal);
            var eventContext = Create_EventContext(kitchenOrder);
            var queueContext = Create_QueueContext(queueCode);
            var orderContext = Create_OrderContext(kitchenOrder);
            Setup_Sections(sectionInTerminal); // Настраиваем список секций
            Setup_Printer(sectionInTerminal); // Настраиваем принтер
            _sut = Create_PrintService();

            // Act
            var result =
                _sut.PrintOrder(eventContext, bumpContext, orderContext, queueContext, terminalRoutingContext);

            // Assert
            using (new AssertionScope())
            {
                // PrintOrder returns a tuple in the order order, queue, terminal routing, bump,
                // event, which is the reverse of the argument order.
                result.Should().NotBeNull();
                result.Item1.Should().BeEquivalentTo(orderContext);
                result.Item2.Should().BeEquivalentTo(queueContext);
                result.Item3.Should().BeEquivalentTo(terminalRoutingContext);
                result.Item4.Should().BeEquivalentTo(bumpContext);
                result.Item5.Should().BeEquivalentTo(eventContext);
            }
            // The third Print argument is matched as false, so a call with true would not be
            // counted.
            _pluginContextServiceMock.Verify(p => p.Print(It.IsAny<IPrinterQueueRef>(), It.IsAny<Document>(), false),
                Times.Once); // Печать была вызвана 1 раз
        }

        /// <summary>
        /// Pick-list case where the terminal names a printer instead of a section: PrintingSection
        /// is null and PrinterForPrinting holds printerInTerminalId.
        /// </summary>
        [Fact]
        public void PrintOrder_SelectedPrinterToPrintAndBumpedByExpo_ShouldPrintPickList()
        {
            // Arrange
            var section1Id = Guid.NewGuid();
            // The same id is put on the terminal and on the printer mock, so the printer returned
            // for the section matches the terminal's chosen printer.
            var printerInTerminalId = Guid.NewGuid();
            var sectionInTerminal = Create_Section(section1Id); // Создаем ресторанную секцию
            var terminal = Create_Terminal(PrintingStatus.PickList, null,
                printerInTerminalId); // Создаем терминал с печатью в Pick List
            var terminals = new List<Terminal> { terminal };
            var queueCode = terminal.OrdersPredicate.ShowQueueCodes.FirstOrDefault();
            var queueGroups = Create_QueueGroups(queueCode);
            var configResponse = Create_KdsConfigResponse(terminals, queueGroups);
            var pluginConfiguration = PluginConfiguration.CreateFrom(configResponse);
            _configurationManagerMock.Setup(c => c.GetConfiguration()).Returns(pluginConfiguration);
            var kitchenOrder = Create_KitchenOrder();
            var bumpContext = Create_BumpContext(kitchenOrder.BaseOrderId, terminal.Code);
            var terminalRoutingContext = Create_TerminalRoutingContext(terminal);
            var eventContext = Create_EventContext(kitchenOrder);
            var queueContext = Create_QueueContext(queueCode);
            var orderContext = Create_OrderContext(kitchenOrder);
            Setup_Sections(sectionInTerminal); // Настраиваем список секций
            // The dish printer is still registered against the section; only its Id differs from
            // the first test.
            Setup_Printer(sectionInTerminal, printerInTerminalId); // Настраиваем принтер
            _sut = Create_PrintService();

            // Act
            var result =
                _sut.PrintOrder(eventContext, bumpContext, orderContext, queueContext, terminalRoutingContext);

            // Assert
            using (new AssertionScope())
            {
                result.Should().NotBeNull();
                result.Item1.Should().BeEquivalentTo(orderContext);
                result.Item2.Should().BeEquivalentTo(queueContext);
                result.Item3.Should().BeEquivalentTo(terminalRoutingContext);
                result.Item4.Should().BeEquivalentTo(bumpContext);
                result.Item5.Should().BeEquivalentTo(eventContext);
            }
            _pluginContextServiceMock.Verify(p => p.Print(It.IsAny<IPrinterQueueRef>(), It.IsAny<Document>(), false),
                Times.Once); // Печать была вызвана 1 раз
        }

        /// <summary>
        /// With DoNotPrint the test expects no Print call even though the bump and the section are
        /// present.
        /// </summary>
        [Fact]
        public void PrintOrder_BumpedByNoExpo_ShouldNotPrintPickList()
        {
            // Arrange
            var section1Id = Guid.NewGuid();
            var sectionInTerminal = Create_Section(section1Id); // Создаем ресторанную секцию
            // No section or printer is given, and Setup_Printer is not called, so no dish printer
            // is set up at all.
            var terminal = Create_Terminal(PrintingStatus.DoNotPrint); // Создаем терминал без печати 
            var terminals = new List<Terminal> { terminal };
            var queueCode = terminal.OrdersPredicate.ShowQueueCodes.FirstOrDefault();
            var queueGroups = Create_QueueGroups(queueCode);
            var configResponse = Create_KdsConfigResponse(terminals, queueGroups);
            var pluginConfiguration = PluginConfiguration.CreateFrom(configResponse);
            _configurationManagerMock.Setup(c => c.GetConfiguration()).Returns(pluginConfiguration);
            var kitchenOrder = Create_KitchenOrder();
            // The bump carries an empty terminal code rather than the terminal's own code.
            var bumpContext = Create_BumpContext(kitchenOrder.BaseOrderId, string.Empty);
            var terminalRoutingContext = Create_TerminalRoutingContext(terminal);
            var eventContext = Create_EventContext(kitchenOrder);
            var queueContext = Create_QueueContext(queueCode);
            var orderContext = Create_OrderContext(kitchenOrder);
            Setup_Sections(sectionInTerminal); // Настраиваем список секций
            _sut = Create_PrintService();

            // Act
            var result =
                _sut.PrintOrder(eventContext, bumpContext, orderContext, queueContext, terminalRoutingContext);

            // Assert
            using (new AssertionScope())
            {
                result.Should().NotBeNull();
                result.Item1.Should().BeEquivalentTo(orderContext);
                result.Item2.Should().BeEquivalentTo(queueContext);
                result.Item3.Should().BeEquivalentTo(terminalRoutingContext);
                result.Item4.Should().BeEquivalentTo(bumpContext);
                result.Item5.Should().BeEquivalentTo(eventContext);
            }
            _pluginContextServiceMock.Verify(p => p.Print(It.IsAny<IPrinterQueueRef>(), It.IsAny<Document>(), false),
                Times.Never); // Печать была вызвана 0 раз
        }

        /// <summary>
        /// Pick-list terminal with no printing section and no printer setup; a loose Moq mock
        /// returns null for the unset TryGetDishPrinter, and the test expects no Print call.
        /// </summary>
        [Fact]
        public void PrintOrder_BumpedByExpoPrinterNotFound_ShouldNotPrintPickList()
        {
            // Arrange
            var section1Id = Guid.NewGuid();
            var sectionInTerminal = Create_Section(section1Id); // Создаем ресторанную секцию
            // Both sectionId and printerId default to null here, so the terminal points at neither
            // a section nor a printer.
            var terminal = Create_Terminal(PrintingStatus.PickList); // Создаем терминал с печатью в Pick List
            var terminals = new List<Terminal> { terminal };
            var queueCode = terminal.OrdersPredicate.ShowQueueCodes.FirstOrDefault();
            var queueGroups = Create_QueueGroups(queueCode);
            var configResponse = Create_KdsConfigResponse(terminals, queueGroups);
            var pluginConfiguration = PluginConfiguration.CreateFrom(configResponse);
            _configurationManagerMock.Setup(c => c.GetConfiguration()).Returns(pluginConfiguration);
            var kitchenOrder = Create_KitchenOrder();
            var bumpContext =
                Create_BumpContext(kitchenOrder.BaseOrderId,
                    terminal.Code); // Мокаем контекст с кодом терминала и ID заказа
            var terminalRoutingContext =
                Create_TerminalRoutingContext(terminal); // Мокаем контекст с кодом терминала
            var eventContext = Create_EventContext(kitchenOrder);
            var queueContext = Create_QueueContext(queueCode);
            var orderContext = Create_OrderContext(kitchenOrder);
            Setup_Sections(sectionInTerminal); // Сетапим список секций - в них нет нашей
            _sut = Create_PrintService();

            // Act
            var result =
                _sut.PrintOrder(eventContext, bumpContext, orderContext, queueContext, terminalRoutingContext);

            // Assert
            using (new AssertionScope())
            {
                result.Should().NotBeNull();
                result.Item1.Should().BeEquivalentTo(orderContext);
                result.Item2.Should().BeEquivalentTo(queueContext);
                result.Item3.Should().BeEquivalentTo(terminalRoutingContext);
                result.Item4.Should().BeEquivalentTo(bumpContext);
                result.Item5.Should().BeEquivalentTo(eventContext);
            }
            _pluginContextServiceMock.Verify(p => p.Print(It.IsAny<IPrinterQueueRef>(), It.IsAny<Document>(), false),
                Times.Never);
        }

        /// <summary>
        /// Spec-grill terminal without a printing section and with no printer setup; the order is
        /// passed with a null bump context and no items.
        /// </summary>
        [Fact]
        public void PrintOrder_PrintPickListPrinterNotFound_ShouldNotPrintSpecGrill()
        {
            // Arrange
            var section1Id = Guid.NewGuid();
            var sectionInTerminal = Create_Section(section1Id); // Создаем ресторанную секцию
            var terminal =
                Create_Terminal(PrintingStatus.SpecialGril,
                    code: TerminalCode); // Создаем терминал с печатью в Spec Grill
            var terminals = new List<Terminal> { terminal };
            var queueCode = terminal.OrdersPredicate.ShowQueueCodes.FirstOrDefault();
            var queueGroups = Create_QueueGroups(queueCode);
            var configResponse = Create_KdsConfigResponse(terminals, queueGroups);
            var pluginConfiguration = PluginConfiguration.CreateFrom(configResponse);
            _configurationManagerMock.Setup(c => c.GetConfiguration()).Returns(pluginConfiguration);
            var kitchenOrder = Create_KitchenOrder();
            var terminalRoutingContext =
                Create_TerminalRoutingContext(terminal); // Мокаем контекст с кодом терминала
            var eventContext = Create_EventContext(kitchenOrder);
            var queueContext = Create_QueueContext(queueCode);
            var orderContext = Create_OrderContext(kitchenOrder);
            Setup_Sections(sectionInTerminal); // Сетапим список секций - в них нет нашей
            _sut = Create_PrintService();

            // Act
            var result =
                _sut.PrintOrder(eventContext, null, orderContext, queueContext, terminalRoutingContext);

            // Assert
            using (new AssertionScope())
            {
                result.Should().NotBeNull();
                result.Item1.Should().BeEquivalentTo(orderContext);
                result.Item2.Should().BeEquivalentTo(queueContext);
                result.Item3.Should().BeEquivalentTo(terminalRoutingContext);
                result.Item4.Should().BeNull();
                result.Item5.Should().BeEquivalentTo(eventContext);
            }
            _pluginContextServiceMock.Verify(p => p.Print(It.IsAny<IPrinterQueueRef>(), It.IsAny<Document>(), false),
                Times.Never);
        }
        
        /// <summary>
        /// Spec-grill case with a section and a printer: one product with Amount 3 and one modifier
        /// is expected to give three Print calls, so the count follows Amount and not the single
        /// modifier.
        /// </summary>
        [Fact]
        public void PrintOrder_PrintPickListPrinterWasFound_ShouldPrintSpecGrill()
        {
            // Arrange
            var section1Id = Guid.NewGuid();
            var sectionInTerminal = Create_Section(section1Id); // Создаем ресторанную секцию
            // Amount is 3 while Create_Modifiers yields only one modifier, so Times.Exactly(3) can
            // only pass if one slip is printed per unit of Amount.
            var modifiersAmount = 3;
            var terminal =
                Create_Terminal(PrintingStatus.SpecialGril, section1Id,
                    code: TerminalCode); // Создаем терминал с печатью в Spec Grill
            var terminals = new List<Terminal> { terminal };
            var queueCode = terminal.OrdersPredicate.ShowQueueCodes.FirstOrDefault();
            var queueGroups = Create_QueueGroups(queueCode);
            var configResponse = Create_KdsConfigResponse(terminals, queueGroups);
            var pluginConfiguration = PluginConfiguration.CreateFrom(configResponse);
            _configurationManagerMock.Setup(c => c.GetConfiguration()).Returns(pluginConfiguration);
            var modifiers = Create_Modifiers();
            var products =
                new List<IKitchenOrderProductItem>
                {
                    Create_KitchenOrderProductItem(modifiersAmount, modifiers)
                };
            var kitchenOrder = Create_KitchenOrder(products);
            var terminalRoutingContext =
                Create_TerminalRoutingContext(terminal); // Мокаем контекст с кодом терминала
            var eventContext = Create_EventContext(kitchenOrder);
            var queueContext = Create_QueueContext(queueCode);
            var orderContext = Create_OrderContext(kitchenOrder);
            // The repository and hash mocks are left without setups here, so no earlier slip
            // exists for the item in this test.
            Setup_Sections(sectionInTerminal); // Сетапим список секций
            Setup_Printer(sectionInTerminal); // Сетапим принтер
            _sut = Create_PrintService();

            // Act
            var result =
                _sut.PrintOrder(eventContext, null, orderContext, queueContext, terminalRoutingContext);

            // Assert
            using (new AssertionScope())
            {
                result.Should().NotBeNull();
                result.Item1.Should().BeEquivalentTo(orderContext);
                result.Item2.Should().BeEquivalentTo(queueContext);
                result.Item3.Should().BeEquivalentTo(terminalRoutingContext);
                result.Item4.Should().BeNull();
                result.Item5.Should().BeEquivalentTo(eventContext);
            }
            // Expected count: Amount 3 gives 3 Print calls, each with false as the third argument.
            _pluginContextServiceMock.Verify(p => p.Print(It.IsAny<IPrinterQueueRef>(), It.IsAny<Document>(), false),
                Times.Exactly(modifiersAmount));
        }

        /// <summary>
        /// Same setup as the previous test, but a slip with the same hash already exists for this
        /// item and terminal, so all three units are expected to be skipped.
        /// </summary>
        [Fact]
        public void PrintOrder_WasAlreadyPrinted_ShouldNotPrintSpecGrillForOneItem()
        {
            // Arrange
            var section1Id = Guid.NewGuid();
            var sectionInTerminal = Create_Section(section1Id); // Создаем ресторанную секцию
            var modifiersAmount = 3;
            // The item id is fixed so that the slip and the product item refer to the same order
            // item.
            var itemId = Guid.NewGuid();
            var terminal =
                Create_Terminal(PrintingStatus.SpecialGril, section1Id,
                    code: TerminalCode); // Создаем терминал с печатью в Spec Grill
            var terminals = new List<Terminal> { terminal };
            var queueCode = terminal.OrdersPredicate.ShowQueueCodes.FirstOrDefault();
            var queueGroups = Create_QueueGroups(queueCode);
            var configResponse = Create_KdsConfigResponse(terminals, queueGroups);
            var pluginConfiguration = PluginConfiguration.CreateFrom(configResponse);
            _configurationManagerMock.Setup(c => c.GetConfiguration()).Returns(pluginConfiguration);
            var products =
                new List<IKitchenOrderProductItem>
                {
                    Create_KitchenOrderProductItem(modifiersAmount, Create_Modifiers(), itemId)
                };
            var kitchenOrder = Create_KitchenOrder(products);
            // The slip key (itemId, TerminalCode) matches the product's Id and the terminal's
            // Code, and its hash matches what Setup_GetItemHash returns.
            var itemSlip = Create_OrderItemSlip(Hash, itemId, TerminalCode);
            var terminalRoutingContext =
                Create_TerminalRoutingContext(terminal); // Мокаем контекст с кодом терминала
            var eventContext = Create_EventContext(kitchenOrder);
            var queueContext = Create_QueueContext(queueCode);
            var orderContext = Create_OrderContext(kitchenOrder);
            Setup_Sections(sectionInTerminal); // Сетапим список секций
            Setup_Printer(sectionInTerminal); // Сетапим принтер
            // Every item hashes to Hash, so the stored slip and the current item look identical.
            Setup_GetItemHash(Hash);
            Setup_Repository(itemSlip);
            _sut = Create_PrintService();

            // Act
            var result =
                _sut.PrintOrder(eventContext, null, orderContext, queueContext, terminalRoutingContext);

            // Assert
            using (new AssertionScope())
            {
                result.Should().NotBeNull();
                result.Item1.Should().BeEquivalentTo(orderContext);
                result.Item2.Should().BeEquivalentTo(queueContext);
                result.Item3.Should().BeEquivalentTo(terminalRoutingContext);
                result.Item4.Should().BeNull();
                result.Item5.Should().BeEquivalentTo(eventContext);
            }
            // Never, although Amount is 3: the matching slip is expected to suppress printing for
            // all units of the item.
            _pluginContextServiceMock.Verify(p => p.Print(It.IsAny<IPrinterQueueRef>(), It.IsAny<Document>(), false),
                Times.Never);
        }

        /// <summary>
        /// While TryGetDishPrinter runs, the callback raises ConfigurationChanged with a
        /// configuration that has the same terminal but null queue groups; the spec-grill document
        /// is still expected to get QueueName, the name from the configuration in force before the
        /// lookup.
        /// </summary>
        [Fact]
        public void PrintOrder_ConfigurationRefilledWhilePrinting_PrintsSpecGrillWithQueueNameTakenBefore()
        {
            // Arrange
            var sectionInTerminal = Create_Section(Guid.NewGuid());
            // The terminal's PrintingSection is the section's own Id, so this section is the one
            // passed to TryGetDishPrinter.
            var terminal = Create_Terminal(PrintingStatus.SpecialGril, sectionInTerminal.Id, code: TerminalCode);
            var queueCode = terminal.OrdersPredicate.ShowQueueCodes.FirstOrDefault();
            var configResponse = Create_KdsConfigResponse(new List<Terminal> { terminal }, Create_QueueGroups(queueCode));
            _configurationManagerMock.Setup(c => c.GetConfiguration()).Returns(PluginConfiguration.CreateFrom(configResponse));
            // Amount 1 limits the expected GenerateSpecGrillDocument call to exactly once.
            var kitchenOrder = Create_KitchenOrder(new List<IKitchenOrderProductItem> { Create_KitchenOrderProductItem(1, Create_Modifiers()) });
            Setup_Sections(sectionInTerminal);
            // Пока печать ищет принтер, из облака приходит конфигурация без групп очередей
            _pluginContextServiceMock.Setup(p => p.TryGetDishPrinter(sectionInTerminal, false))
                .Callback(() => _configurationManagerMock.Raise(c => c.ConfigurationChanged += null, _configurationManagerMock.Object,
                    new ConfigurationChangedEventArgs(PluginConfiguration.CreateFrom(Create_KdsConfigResponse(new List<Terminal> { terminal })))))
                .Returns(Mock.Of<IPrinterQueueRef>());
            // Built after the callback is set up, so the event is raised on the configuration
            // manager this service instance was given.
            _sut = Create_PrintService();

            // Act
            _sut.PrintOrder(Create_EventContext(kitchenOrder), null, Create_OrderContext(kitchenOrder),
                Create_QueueContext(queueCode), Create_TerminalRoutingContext(terminal));

            // Assert
            _printDocumentGeneratorMock.Verify(g => g.GenerateSpecGrillDocument(kitchenOrder, It.IsAny<IProductTagGroup>(),
                It.IsAny<IProductTagGroup>(), It.IsAny<string>(), QueueName, It.IsAny<Guid>()), Times.Once);
        }

        #region Private Methods

        /// <summary>
        /// One queue group and one queue, both coded with the terminal's first shown queue code, so
        /// a lookup by that code finds QueueName.
        /// </summary>
        private List<QueueGroup> Create_QueueGroups(int queueCode) =>
            new List<QueueGroup>
            {
                new QueueGroup()
                {
                    Code = queueCode,
                    Queues = new List<Queue>
                    {
                        new Queue
                        {
                            Code = queueCode,
                            Name = QueueName
                        }
                    }
                }
            };

        /// <summary>
        /// Passes the mocks in the order the PrintService constructor takes them; each test calls
        /// this after arranging its mocks.
        /// </summary>
        private PrintService Create_PrintService() =>
            new PrintService(_printDocumentGeneratorMock.Object,
                _loggerMock.Object, _pluginContextServiceMock.Object,
                _externalDataManagerMock.Object, _hashServiceMock.Object,
                _metricProviderMock.Object, _printedItemRepositoryMock.Object, _configurationManagerMock.Object);

        /// <summary>
        /// One routing entry carrying only the terminal's code; the other two arguments are null
        /// and an empty string.
        /// </summary>
        private TerminalRoutingContext Create_TerminalRoutingContext(Terminal terminal) =>
            new TerminalRoutingContext(
                new List<TerminalRoutingInfo>
                {
                    new TerminalRoutingInfo(terminal.Code, null, string.Empty)
                });

        /// <summary>
        /// A single queue of the given code under an empty queue type string, matching the code
        /// used in the queue groups.
        /// </summary>
        private QueueContext Create_QueueContext(int queueCode) =>
            new QueueContext(queuesByQueueTypes: new List<QueueByQueueType>()
            {
                new QueueByQueueType(string.Empty, new QueueData(new Queue {Code = queueCode}, queueCode), queueCode)
            });

        /// <summary>
        /// Copies the kitchen order's base and own ids, sets status New and state Cooking, and
        /// fills every other argument with a zero, false, null or default value.
        /// </summary>
        private OrderContext Create_OrderContext(IKitchenOrder kitchenOrder) =>
            new OrderContext(kitchenOrder.BaseOrderId, kitchenOrder.Id, 0, OrderStatus.New,
                KitchenOrderState.Cooking, string.Empty, false, false, null, null, default, null, null);

        /// <summary>
        /// A fresh Guid each time, wrapping the kitchen order that PrintOrder is asked to print.
        /// </summary>
        private EventContext Create_EventContext(IKitchenOrder kitchenOrder) =>
            new EventContext(Guid.NewGuid(), kitchenOrder);

        /// <summary>
        /// The unnamed false argument is fixed for every test; only the order id and the terminal
        /// code vary.
        /// </summary>
        private BumpContext Create_BumpContext(Guid orderId, string terminalCode) =>
            new BumpContext(orderId: orderId, false, terminalCode: terminalCode);

        /// <summary>
        /// queueGroups is optional, so a response built without it has null QueueGroups, as in the
        /// changed configuration of the last test.
        /// </summary>
        private KdsConfigResponse Create_KdsConfigResponse(List<Terminal> terminals,
            List<QueueGroup> queueGroups = null) =>
            new KdsConfigResponse()
            {
                Data = new global::Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config.Data
                {
                    Terminals = terminals,
                    QueueGroups = queueGroups
                }
            };

        /// <summary>
        /// AutoFixture fills the rest of the terminal, including OrdersPredicate.ShowQueueCodes;
        /// the four With calls pin the given values even when they are null, so an omitted code
        /// gives a null Code rather than a generated string.
        /// </summary>
        private Terminal Create_Terminal(PrintingStatus printingStatus, Guid? sectionId = null,
            Guid? printerId = null, string code = null) =>
            TestHelper.Fixture.Build<Terminal>()
                .With(t => t.PrintingStatus, printingStatus)
                .With(t => t.Code, code)
                .With(t => t.PrintingSection, sectionId)
                .With(t => t.PrinterForPrinting, printerId)
                .Create(); 

        /// <summary>
        /// Gives the context service two tag groups named SmartGrill and PrintGrillSlip; the
        /// generator setups accept any tag group, so these names only need to be present.
        /// </summary>
        private void Setup_TagGroups()
        {
            var smartGrillTagMock = new Mock<IProductTagGroup>();
            smartGrillTagMock.SetupGet(t => t.Name).Returns("SmartGrill");
            var printGrillSlipMock = new Mock<IProductTagGroup>();
            printGrillSlipMock.SetupGet(t => t.Name).Returns("PrintGrillSlip");
            var productTagGroups = new List<IProductTagGroup>
                    { smartGrillTagMock.Object, printGrillSlipMock.Object };
            _pluginContextServiceMock.Setup(p => p.GetProductTagGroups()).Returns(productTagGroups);
        }

        /// <summary>
        /// Both generators return DocumentString for any arguments; the spec-grill setup also
        /// accepts any queue name and Guid, so the last test can still verify the exact name
        /// passed.
        /// </summary>
        private void Setup_PrintDocumentGenerator()
        {
            _printDocumentGeneratorMock.Setup(g =>
                    g.GeneratePickListDocument(It.IsAny<IKitchenOrder>(), It.IsAny<IProductTagGroup>(),
                        It.IsAny<string>()))
                .Returns(DocumentString);
            _printDocumentGeneratorMock.Setup(g =>
                    g.GenerateSpecGrillDocument(It.IsAny<IKitchenOrder>(), It.IsAny<IProductTagGroup>(),
                        It.IsAny<IProductTagGroup>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Guid>()))
                .Returns(DocumentString);
        }

        /// <summary>
        /// Only the Id is set, and it must equal the terminal's PrintingSection for the section to
        /// be linked to the terminal.
        /// </summary>
        private IRestaurantSection Create_Section(Guid sectionId)
        {
            var sectionMock = new Mock<IRestaurantSection>();
            sectionMock.SetupGet(s => s.Id).Returns(sectionId);
            return sectionMock.Object;
        }

        /// <summary>
        /// Replaces any earlier setup, so the context service reports exactly one section.
        /// </summary>
        private void Setup_Sections(IRestaurantSection section)
        {
            _pluginContextServiceMock.Setup(pc => pc.GetRestaurantSections())
                .Returns(new List<IRestaurantSection> { section });
        }

        /// <summary>
        /// Builds the record of an item already printed on a terminal, keyed by order item id and
        /// terminal code.
        /// </summary>
        private OrderItemSlip Create_OrderItemSlip(string hash, Guid Id, string terminalCode) =>
            new OrderItemSlip
            {
                ItemHash = hash,
                OrderItemId = Id,
                TerminalCode = terminalCode
            };

        /// <summary>
        /// Matches only the slip's own item id and terminal code; any other key falls back to Moq's
        /// default for an unset call.
        /// </summary>
        private void Setup_Repository(OrderItemSlip item)
        {
            _printedItemRepositoryMock.Setup(r => r.Get(item.OrderItemId, item.TerminalCode)).Returns(item);
        }

        /// <summary>
        /// The printer is registered for this exact section instance with false as the second
        /// argument, so a lookup with another section or with true gets no printer from this setup.
        /// </summary>
        private void Setup_Printer(IRestaurantSection section, Guid? printerId = null)
        {
            var printerMock = new Mock<IPrinterQueueRef>();
            // Id is set only when a printer id is given, which the printer-in-terminal test needs
            // so that the id matches the terminal's PrinterForPrinting.
            if (printerId != null)
                printerMock.SetupGet(p => p.Id).Returns(printerId.Value);
            _pluginContextServiceMock.Setup(p => p.TryGetDishPrinter(section, false)).Returns(printerMock.Object);
        }

        /// <summary>
        /// Every product item gets the same hash, whatever its content.
        /// </summary>
        private void Setup_GetItemHash(string hash) =>
            _hashServiceMock.Setup(h => h.GetItemHash(It.IsAny<IKitchenOrderProductItem>())).Returns(hash);

        /// <summary>
        /// One modifier mock with no setups, so the list is non-empty but each modifier returns Moq
        /// defaults.
        /// </summary>
        private List<IKitchenOrderModifierItem> Create_Modifiers()
        {
            var modifierMock = new Mock<IKitchenOrderModifierItem>();
            return new List<IKitchenOrderModifierItem> { modifierMock.Object };
        }

        /// <summary>
        /// Amount is always set; Modifiers and Id are set only when given, otherwise they stay at
        /// Moq defaults.
        /// </summary>
        private IKitchenOrderProductItem Create_KitchenOrderProductItem(int amount,
            List<IKitchenOrderModifierItem> modifiers = null, Guid? itemId = null)
        {
            var productItemMock = new Mock<IKitchenOrderProductItem>();
            productItemMock.SetupGet(k => k.Amount).Returns(amount);
            if (modifiers != null)
                productItemMock.SetupGet(k => k.Modifiers).Returns(modifiers);
            if (itemId != null)
                productItemMock.SetupGet(k => k.Id).Returns(itemId.Value);
            return productItemMock.Object;
        }

        /// <summary>
        /// Items is set only when products are given; the pick-list tests and the first spec-grill
        /// test use an order with no Items setup.
        /// </summary>
        private IKitchenOrder Create_KitchenOrder(List<IKitchenOrderProductItem> products = null)
        {
            var kitchenOrderMock = new Mock<IKitchenOrder>();
            if (products != null)
                kitchenOrderMock.SetupGet(k => k.Items).Returns(products);
            
            return kitchenOrderMock.Object;
        }

        #endregion
    }
}
