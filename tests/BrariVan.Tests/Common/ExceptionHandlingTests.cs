/*
 * Drives ExceptionExtensions and safe event raising against an exception manager built in memory.
 * The constructor installs a locator that serves only that manager into
 * EnterpriseLibraryContainer.Current, and Dispose restores the previous one. Because this is
 * process-wide state, these tests sit in one xUnit collection. Every policy records each exception
 * it sees into _handled, and the tests read that list to learn which policy ran and on what.
 */
using System;
using System.Collections.Generic;
using BrariVan.Common;
using CommonServiceLocator;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Xunit;

namespace BrariVan.Tests.Common
{
    /// <summary>
    /// Exception handling as the code calls it: ExceptionExtensions and safe event raising, with the
    /// policies the application configures in Enterprise Library's container.
    /// </summary>
    [Collection("EnterpriseLibraryContainer")]
    public class ExceptionHandlingTests : IDisposable
    {
        /// <summary>
        /// Captured by the field initializer, before the constructor body replaces it, so Dispose
        /// can put it back.
        /// </summary>
        private readonly IServiceLocator _previous = EnterpriseLibraryContainer.Current;
        private readonly List<Exception> _handled = new List<Exception>();

        public ExceptionHandlingTests()
        {
            // The policies cover each post-handling action: None suppresses, NotifyRethrow asks
            // the caller to rethrow, and ThrowNewException lets Wrapper replace the exception
            // after Recorder has logged it.
            var manager = new ExceptionManagerImpl(new[]
            {
                Policy("SuppressedPolicy", PostHandlingAction.None),
                Policy("BusinessLogicPolicy", PostHandlingAction.NotifyRethrow),
                Policy("UnhandledPolicy", PostHandlingAction.NotifyRethrow),
                new ExceptionPolicyImpl("WrapPolicy", new[]
                {
                    new ExceptionPolicyEntry(typeof(Exception), PostHandlingAction.ThrowNewException, new IExceptionHandler[] { new Recorder(_handled), new Wrapper() }),
                }),
            });
            EnterpriseLibraryContainer.Current = new Locator(manager);
        }

        public void Dispose()
        {
            EnterpriseLibraryContainer.Current = _previous;
        }

        [Fact]
        public void Handle_ReturnsThePolicysRethrowAdvice()
        {
            var error = new InvalidOperationException("x");

            Assert.False(error.Handle("SuppressedPolicy"));
            Assert.True(error.Handle("BusinessLogicPolicy"));
            // Both policies recorded the same instance, once each.
            Assert.Equal(new Exception[] { error, error }, _handled);
        }

        [Fact]
        public void Handle_ThrowsTheExceptionThePolicyReplacesItWith()
        {
            var error = new InvalidOperationException("x");

            // The ThrowNewException action makes Handle throw the ApplicationException built by
            // Wrapper, with the original as its inner exception.
            var thrown = Assert.Throws<ApplicationException>(() => error.Handle("WrapPolicy"));

            Assert.Equal("wrapped", thrown.Message);
            Assert.Same(error, thrown.InnerException);
        }

        [Fact]
        public void Handle_AFatalExceptionInsideGoesToTheUnhandledPolicy()
        {
            var fatal = new FatalException("fatal");

            Exception toThrow;
            // The recorded exception is the inner FatalException, and rethrow is true even though
            // SuppressedPolicy would give false, so the fatal inner exception went to
            // UnhandledPolicy. toThrow stays null because no replacement was made.
            var rethrow = new Exception("outer", fatal).Handle("SuppressedPolicy", out toThrow);

            Assert.True(rethrow);
            Assert.Null(toThrow);
            Assert.Equal(new Exception[] { fatal }, _handled);
        }

        [Fact]
        public void Handle_WhenThePolicyIsUnknown_ThrowsAWrapperOfTheOriginal()
        {
            var error = new InvalidOperationException("x");

            // With an unknown policy the handling itself fails, and the test expects an
            // ApplicationException wrapping the original to be thrown.
            var thrown = Assert.Throws<ApplicationException>(() => error.Handle("NoSuchPolicy"));

            Assert.Same(error, thrown.InnerException);
            // The failure of the handling itself went through the suppressed policy.
            Assert.IsType<ApplicationException>(Assert.Single(_handled));
        }

        [Fact]
        public void HandleOrRethrow_RethrowsTheOriginalOnlyWhenThePolicyAsks()
        {
            var error = new InvalidOperationException("x");

            // SuppressedPolicy advises no rethrow, so nothing is thrown; BusinessLogicPolicy
            // advises a rethrow, and the very same instance comes back out.
            error.HandleOrRethrow("SuppressedPolicy");
            Assert.Same(error, Assert.Throws<InvalidOperationException>(() => error.HandleOrRethrow("BusinessLogicPolicy")));
        }

        [Fact]
        public void Raise_Safe_ReportsAFailingHandlerAndCallsTheOthers()
        {
            var calls = new List<string>();
            EventHandler handler = (s, e) => calls.Add("first");
            handler += (s, e) => { throw new InvalidOperationException("second"); };
            handler += (s, e) => calls.Add("third");

            // Safe mode keeps calling later handlers after one throws, and the thrown exception is
            // recorded by a policy instead of escaping.
            handler.Raise(this, RaisingMode.Safe);

            Assert.Equal(new[] { "first", "third" }, calls);
            Assert.Equal("second", Assert.Single(_handled).Message);
        }

        [Fact]
        public void Raise_SafeInverse_CallsTheLastSubscribedFirst()
        {
            var calls = new List<string>();
            EventHandler handler = (s, e) => calls.Add("first");
            handler += (s, e) => calls.Add("second");

            // SafeInverse walks the invocation list from the last subscriber to the first.
            handler.Raise(this, RaisingMode.SafeInverse);

            Assert.Equal(new[] { "second", "first" }, calls);
        }

        [Fact]
        public void CreateLogMessage_WritesADataEntryWhoseValueIsNull()
        {
            var error = new InvalidOperationException("x");
            error.Data["reason"] = null;

            // A Data entry with a null value must not break message building, and its key still
            // appears in the message.
            Assert.Contains("reason", BrariVan.Scaffolding.ExceptionExtensions.CreateLogMessage(error));
        }

        /// <summary>
        /// Builds a policy that handles every Exception with the given action, recording each
        /// exception first.
        /// </summary>
        private ExceptionPolicyImpl Policy(string name, PostHandlingAction action)
        {
            return new ExceptionPolicyImpl(name, new[] { new ExceptionPolicyEntry(typeof(Exception), action, new IExceptionHandler[] { new Recorder(_handled) }) });
        }

        private sealed class Recorder : IExceptionHandler
        {
            private readonly List<Exception> _handled;

            public Recorder(List<Exception> handled)
            {
                _handled = handled;
            }

            /// <summary>
            /// Returns the exception unchanged, so the policy carries on with the original.
            /// </summary>
            public Exception HandleException(Exception exception, Guid handlingInstanceId)
            {
                _handled.Add(exception);
                return exception;
            }
        }

        private sealed class Wrapper : IExceptionHandler
        {
            public Exception HandleException(Exception exception, Guid handlingInstanceId)
            {
                // Handlers run in the order given, so in WrapPolicy this replacement happens after
                // Recorder has seen the original.
                return new ApplicationException("wrapped", exception);
            }
        }

        private sealed class Locator : ServiceLocatorImplBase
        {
            private readonly ExceptionManager _manager;

            public Locator(ExceptionManager manager)
            {
                _manager = manager;
            }

            /// <summary>
            /// Serves the manager only for ExceptionManager requests and null for any other type.
            /// </summary>
            protected override object DoGetInstance(Type serviceType, string key)
            {
                return serviceType == typeof(ExceptionManager) ? _manager : null;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                // Yields exactly one item for any service type, and that item is null unless the
                // type is ExceptionManager.
                yield return DoGetInstance(serviceType, null);
            }
        }
    }
}
