/*
 * Holds the AutoFixture instance shared by all test helpers, plus reflection and
 * dependency-injection utilities. Because Fixture is static, the values it generates depend on
 * earlier draws in the same run.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.Helpers
{
    using System;
    using System.Linq;

    using AutoFixture;

    using Microsoft.Extensions.DependencyInjection;

    internal static class TestHelper
    {
        internal static readonly Fixture Fixture = new Fixture();

        static TestHelper()
        {
            // Replacing ThrowingRecursionBehavior with OmitOnRecursionBehavior lets the fixture
            // build self-referencing types by cutting off the cycle instead of throwing. ToList
            // snapshots the matches before Behaviors is modified.
            Fixture.Behaviors.OfType<ThrowingRecursionBehavior>().ToList()
                .ForEach(behaviour => Fixture.Behaviors.Remove(behaviour));

            Fixture.Behaviors.Add(new OmitOnRecursionBehavior());
        }

        internal static void SetPrivateProperty<TEntity, TValue>(TEntity entity, string propertyName, TValue value)
        {
            // Only public instance properties are found, looked up on the runtime type, yet
            // SetValue can still use a non-public setter.
            var propertyInfo = entity.GetType().GetProperty(propertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            if (propertyInfo == null)
            {
                throw new InvalidOperationException($"Property with name [{propertyName}] " +
                                                    $"doesn't exist in [{entity.GetType()}]");
            }
            propertyInfo.SetValue(entity, value);
        }

        public static void RemoveFirstServiceOfType<TService>(IServiceCollection services)
        {
            // Removes only the earliest registration for TService; later ones stay, and nothing
            // happens when there is none.
            var descriptor = services.FirstOrDefault(service => service.ServiceType == typeof(TService));
            if (descriptor == null)
            {
                return;
            }
            services.Remove(descriptor);
        }

        public static void RemoveEveryServiceOfType<TService>(IServiceCollection services)
        {
            // ToArray takes a snapshot, so removing from services inside the loop does not break
            // the enumeration.
            var serviceDescriptors = services.Where(service => service.ServiceType == typeof(TService)).ToArray();

            foreach (var descriptor in serviceDescriptors.Where(descriptor => descriptor != null))
            {
                services.Remove(descriptor);
            }
        }
    }
}
