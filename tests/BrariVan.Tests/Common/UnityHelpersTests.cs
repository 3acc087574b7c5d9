/*
 * Checks the helpers that CommonUnityContainerExtension adds. Each test gets a fresh container,
 * because xUnit builds a new class instance per test. A factory resolved for IFactory passes its
 * argument into the built object's constructor, and the container fills the remaining parameters.
 * IServiceProvider and Lazy both defer to the container. Constructor choice honours
 * InjectionConstructor even on an internal constructor, but fails when the longest constructors
 * tie.
 */
using System;
using BrariVan.Common;
using BrariVan.Common.Unity;
using Microsoft.Practices.Unity;
using Xunit;

namespace BrariVan.Tests.Common
{
    /// <summary>
    /// The container helpers of CommonUnityContainerExtension: factories and service providers that
    /// the container gives for IFactory&lt;...&gt; and IServiceProvider&lt;T&gt;, Lazy support and
    /// constructor selection.
    /// </summary>
    public class UnityHelpersTests
    {
        private readonly IUnityContainer _container = new UnityContainer().AddExtension(new CommonUnityContainerExtension());

        [Fact]
        public void Factory_PassesItsArgumentToTheBuiltObject()
        {
            var factory = (IFactory<string, Service>)_container.Resolve(typeof(IFactory<string, Service>), null);

            var service = factory.Create("given");

            Assert.Equal("given", service.Text);
            // Only the string came from Create. Dependency was built by the container through its
            // parameterless constructor.
            Assert.Equal("default", service.Dependency.Text);
        }

        [Fact]
        public void Factory_RejectsANullArgument()
        {
            var factory = (IFactory<string, Service>)_container.Resolve(typeof(IFactory<string, Service>), null);

            Assert.Throws<ArgumentNullException>(() => factory.Create(null));
        }

        [Fact]
        public void ServiceProvider_AndLazy_ResolveFromTheContainer()
        {
            // Registered with a container-controlled lifetime, so the provider and the Lazy value
            // must be the same instance for Assert.Same to pass.
            _container.RegisterType(typeof(Dependency), typeof(Dependency), null, new ContainerControlledLifetimeManager());

            var provider = (IServiceProvider<Dependency>)_container.Resolve(typeof(IServiceProvider<Dependency>), null);
            var lazy = (Lazy<Dependency>)_container.Resolve(typeof(Lazy<Dependency>), null);

            // Resolving the Lazy must not build its value yet.
            Assert.False(lazy.IsValueCreated);
            Assert.Same(provider.GetService(), lazy.Value);
        }

        [Fact]
        public void Constructors_AMarkedInternalConstructorIsUsed_EqualLongestOnesAreRefused()
        {
            var marked = (Marked)_container.Resolve(typeof(Marked), null);

            Assert.True(marked.ByMarkedConstructor);
            // The container wraps the failure, so the ambiguity surfaces as an
            // InvalidOperationException in InnerException.
            var error = Assert.ThrowsAny<Exception>(() => _container.Resolve(typeof(Ambiguous), null));
            Assert.IsType<InvalidOperationException>(error.InnerException);
        }

        public sealed class Dependency
        {
            public Dependency()
            {
                Text = "default";
            }

            public string Text { get; }
        }

        public sealed class Service
        {
            public Service(string text, Dependency dependency)
            {
                Text = text;
                Dependency = dependency;
            }

            public string Text { get; }

            public Dependency Dependency { get; }
        }

        public sealed class Marked
        {
            /// <summary>
            /// Picking by length would choose this two-parameter constructor, but the attribute on
            /// the internal one takes precedence.
            /// </summary>
            public Marked(Dependency dependency, Dependency other)
            {
            }

            [InjectionConstructor]
            internal Marked(Dependency dependency)
            {
                ByMarkedConstructor = true;
            }

            public bool ByMarkedConstructor { get; }
        }

        /// <summary>
        /// Two one-parameter constructors, neither one marked, leave the container with no single
        /// choice.
        /// </summary>
        public sealed class Ambiguous
        {
            public Ambiguous(Dependency dependency)
            {
            }

            public Ambiguous(Service service)
            {
            }
        }
    }
}
