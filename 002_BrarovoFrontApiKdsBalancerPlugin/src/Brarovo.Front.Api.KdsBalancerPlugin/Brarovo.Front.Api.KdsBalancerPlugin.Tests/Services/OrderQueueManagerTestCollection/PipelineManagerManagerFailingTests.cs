using System;
using System.Threading.Tasks;
using FluentAssertions;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Context;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.RoutingStates;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Services.OrderQueueManagerTestCollection;

/// <summary>
/// Тесты для проверки обработки событий в случае выбрасывания исключения любым из полиций.
/// </summary>
public sealed class PipelineManagerManagerFailingTests : PipelineManagerTestBase
{
	#region Constants

	/// <summary>
	/// Задержка для проверки завершения всей распределяющей цепочки полиций
	/// </summary>
	private const int TimeoutInMs = 2000;

	#endregion

	[Fact]
	public async Task EnqueueEvent_TerminalRouterThrowsException_CatchAndLogException() {
		// Arrange
		var eventContext = EventContext.CreateKitchenOrder();

		var exception = new Exception();

		RoutingState startRoutingPoint = TerminalRouterStub.Throw(exception).ToRoutingState();

		// Run
		PipelineManager.EnqueueEvent(eventContext, startRoutingPoint);
		
		// Assert
		await Assert.ThrowsAsync<Exception>(() => eventContext.EventCompleted.Task.WaitAsync(TimeSpan.FromMilliseconds(TimeoutInMs), _timeProvider));

		console.LogWrites.Should().Contain(s => s.Contains("PipelineManager:") && s.Contains(nameof(exception)));
	}

	[Fact]
	public async Task EnqueueEvent_HistoryManagerThrowsException_CatchAndLogException() {
		// Arrange
		var eventContext = EventContext.CreateOrderFinished();

		var exception = new Exception();
		
		RoutingState startRoutingPoint = HistoryManagerStub.Throw(exception).ToRoutingState();

		// Run
		PipelineManager.EnqueueEvent(eventContext, startRoutingPoint);
		
		// Assert
		await Assert.ThrowsAsync<Exception>(() => eventContext.EventCompleted.Task.WaitAsync(TimeSpan.FromMilliseconds(TimeoutInMs), _timeProvider));

		console.LogWrites.Should().Contain(s => s.Contains("PipelineManager:") && s.Contains(nameof(exception)));
	}

	[Fact]
	public async Task EnqueueEvent_ExternalDataAdapterThrowsException_CatchAndLogException() {
		// Arrange
		var eventContext = EventContext.CreateKdsBump();

		var exception = new Exception();

		var testRoutingState = TestRoutingStateStub.Throw(exception);
		RoutingState startRoutingPoint = ExternalDataAdapterStub.Next(testRoutingState).ToRoutingState();

		// Run
		PipelineManager.EnqueueEvent(eventContext, startRoutingPoint);
		
		// Assert
		await Assert.ThrowsAsync<Exception>(() => eventContext.EventCompleted.Task.WaitAsync(TimeSpan.FromMilliseconds(TimeoutInMs), _timeProvider));

		console.LogWrites.Should().Contain(s => s.Contains("PipelineManager:") && s.Contains(nameof(exception)));
	}

	[Fact]
	public async Task EnqueueEvent_OrderFilterThrowsException_CatchAndLogException() {
		// Arrange
		var eventContext = EventContext.CreateKdsBump();

		var exception = new Exception();

		var testRoutingState = TestRoutingStateStub.Throw(exception);
		RoutingState startRoutingPoint = OrderFilterStub.Next(testRoutingState).ToRoutingState();

		// Run
		PipelineManager.EnqueueEvent(eventContext, startRoutingPoint);
		
		// Assert
		await Assert.ThrowsAsync<Exception>(() => eventContext.EventCompleted.Task.WaitAsync(TimeSpan.FromMilliseconds(TimeoutInMs), _timeProvider));

		console.LogWrites.Should().Contain(s => s.Contains("PipelineManager:") && s.Contains(nameof(exception)));
	}

	[Fact]
	public async Task EnqueueEvent_OrderManagerThrowsException_CatchAndLogException() {
		// Arrange
		var eventContext = EventContext.CreateKdsBump();

		var exception = new Exception();

		var testRoutingState = TestRoutingStateStub.Throw(exception);
		RoutingState startRoutingPoint = OrderManagerStub.Next(testRoutingState).ToRoutingState();

		// Run
		PipelineManager.EnqueueEvent(eventContext, startRoutingPoint);
		
		// Assert
		await Assert.ThrowsAsync<Exception>(() => eventContext.EventCompleted.Task.WaitAsync(TimeSpan.FromMilliseconds(TimeoutInMs), _timeProvider));

		console.LogWrites.Should().Contain(s => s.Contains("PipelineManager:") && s.Contains(nameof(exception)));
	}

	[Fact]
	public async Task EnqueueEvent_PrintServiceThrowsException_CatchAndLogException() {
		// Arrange
		var eventContext = EventContext.CreateKdsBump();

		var exception = new Exception();

		var testRoutingState = TestRoutingStateStub.Throw(exception);
		RoutingState startRoutingPoint = PrintServiceStub.Next(testRoutingState).ToRoutingState();

		// Run
		PipelineManager.EnqueueEvent(eventContext, startRoutingPoint);
		
		// Assert
		await Assert.ThrowsAsync<Exception>(() => eventContext.EventCompleted.Task.WaitAsync(TimeSpan.FromMilliseconds(TimeoutInMs), _timeProvider));

		console.LogWrites.Should().Contain(s => s.Contains("PipelineManager:") && s.Contains(nameof(exception)));
	}

	[Fact]
	public async Task EnqueueEvent_BalancerThrowsException_CatchAndLogException() {
		// Arrange
		var eventContext = EventContext.CreateKdsBump();

		var exception = new Exception();

		var testRoutingState = TestRoutingStateStub.Throw(exception);
		RoutingState startRoutingPoint = BalancerStub.Next(testRoutingState).ToRoutingState();

		// Run
		PipelineManager.EnqueueEvent(eventContext, startRoutingPoint);
		
		// Assert
		await Assert.ThrowsAsync<Exception>(() => eventContext.EventCompleted.Task.WaitAsync(TimeSpan.FromMilliseconds(TimeoutInMs), _timeProvider));

		console.LogWrites.Should().Contain(s => s.Contains("PipelineManager:") && s.Contains(nameof(exception)));
	}
}
