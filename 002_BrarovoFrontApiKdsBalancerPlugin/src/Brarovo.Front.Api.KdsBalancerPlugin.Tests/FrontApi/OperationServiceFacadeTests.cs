/*
 * Tests OperationServiceFacade over a mocked host. Registering an external operation hands the
 * host a byte-level delegate, and a call sends bytes that the host mock loops straight back into
 * that delegate. Requests and answers cross as BinaryFormatter payloads, and a payload of an
 * unexpected type is rejected before the handler runs.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.RemotingHelpers;
using FluentAssertions;
using Moq;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.FrontApi
{
    public sealed class OperationServiceFacadeTests
    {
        private readonly Mock<IOperationServiceInternal> host = new Mock<IOperationServiceInternal>();
        private readonly IOperationService facade;
        /// <summary>
        /// Captured by the constructor's callback when the facade registers with the host; tests
        /// invoke it directly to play the host's part.
        /// </summary>
        private RemotableFunc<(byte[] request, string terminalName, int pluginModuleId, Guid clientId), byte[]> registered;

        public OperationServiceFacadeTests()
        {
            host.Setup(h => h.RegisterExternalOperation("kds", "status",
                    It.IsAny<RemotableFunc<(byte[] request, string terminalName, int pluginModuleId, Guid clientId), byte[]>>()))
                .Callback((string _, string _, RemotableFunc<(byte[] request, string terminalName, int pluginModuleId, Guid clientId), byte[]> f) => registered = f)
                .Returns(Mock.Of<IDisposable>());
            facade = new OperationServiceFacade(host.Object);
        }

        [Fact]
        public void RegisteredExternalOperation_CalledThroughTheHost_CrossesBinaryFormatterBothWays()
        {
            // Loops the call back: the module id passed to CallExternalOperation, here 7,
            // reappears as pluginModuleId, and the terminal name is fixed to T1.
            host.Setup(h => h.CallExternalOperation(7, "kds", "status", It.IsAny<byte[]>(), It.IsAny<ITerminal>()))
                .Returns((int module, string _, string _, byte[] raw, ITerminal _) => registered.Invoke((raw, "T1", module, Guid.Empty)));

            facade.RegisterExternalOperation<string, string>("kds", "status",
                call => $"{call.request} from {call.terminalName}/{call.clientModuleId}", null, null);
            var answer = facade.CallExternalOperation<string, string>(7, "kds", "status", "ping", null, null, null);

            // The handler formats request, terminalName and clientModuleId, so "ping from T1/7"
            // shows that both values made it across.
            answer.Should().Be("ping from T1/7");
        }

        [Fact]
        public void RegisteredExternalOperation_RequestOfAnotherType_IsNotRebuiltWithoutBinder()
        {
            var called = false;
            facade.RegisterExternalOperation<string, string>("kds", "status", call => { called = true; return call.request; }, null, null);
            using var request = new MemoryStream();
            new BinaryFormatter().Serialize(request, new Version(1, 2));

            // The payload is a serialized Version rather than a string, so deserializing it must
            // fail.
            var call = () => registered.Invoke((request.ToArray(), "T1", 7, Guid.Empty));

            call.Should().Throw<SerializationException>();
            called.Should().BeFalse();
        }
    }
}
