// Stand-in for Enterprise Library 5's Exception Handling block (namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling):
// named policies, each a list of entries by exception type with a chain of handlers and a post-handling action.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    /// <summary>Handles exceptions by the policies it was made with.</summary>
    public abstract class ExceptionManager
    {
        /// <summary>
        /// Handles <paramref name="exceptionToHandle"/> by the policy named; returns whether the caller
        /// should rethrow. Where the policy replaces the exception, the new one is given in
        /// <paramref name="exceptionToThrow"/> and true is returned.
        /// </summary>
        public abstract bool HandleException(Exception exceptionToHandle, string policyName, out Exception exceptionToThrow);
    }

    /// <summary>The exception manager; with no policies given it knows none.</summary>
    public class ExceptionManagerImpl : ExceptionManager
    {
        private readonly IDictionary<string, ExceptionPolicyImpl> _policies;

        public ExceptionManagerImpl()
            : this(Enumerable.Empty<ExceptionPolicyImpl>())
        {
        }

        public ExceptionManagerImpl(IEnumerable<ExceptionPolicyImpl> policies)
        {
            _policies = policies.ToDictionary(p => p.PolicyName);
        }

        public override bool HandleException(Exception exceptionToHandle, string policyName, out Exception exceptionToThrow)
        {
            if (exceptionToHandle == null)
            {
                throw new ArgumentNullException(nameof(exceptionToHandle));
            }
            ExceptionPolicyImpl policy;
            if (policyName == null || !_policies.TryGetValue(policyName, out policy))
            {
                throw new ExceptionHandlingException($"The policy with name '{policyName}' cannot be found. Exception handling aborted.");
            }
            return policy.HandleException(exceptionToHandle, out exceptionToThrow);
        }
    }

    public enum PostHandlingAction
    {
        /// <summary>The exception is handled; the caller goes on.</summary>
        None,

        /// <summary>The caller is told to rethrow the original exception.</summary>
        NotifyRethrow,

        /// <summary>The exception that the handler chain returns is to be thrown.</summary>
        ThrowNewException,
    }

    public interface IExceptionHandler
    {
        Exception HandleException(Exception exception, Guid handlingInstanceId);
    }

    public class ExceptionPolicyImpl
    {
        private readonly ExceptionPolicyEntry[] _entries;

        public ExceptionPolicyImpl(string policyName, IEnumerable<ExceptionPolicyEntry> entries)
        {
            PolicyName = policyName;
            _entries = entries.ToArray();
        }

        public string PolicyName { get; }

        /// <summary>
        /// The entry for the exception's own type, else for its nearest base type, handles it; an
        /// exception no entry covers is to be rethrown.
        /// </summary>
        public bool HandleException(Exception exception, out Exception exceptionToThrow)
        {
            for (var type = exception.GetType(); type != null; type = type.BaseType)
            {
                var entry = _entries.FirstOrDefault(e => e.ExceptionType == type);
                if (entry != null)
                {
                    return entry.Handle(exception, out exceptionToThrow);
                }
            }
            exceptionToThrow = null;
            return true;
        }
    }

    public class ExceptionPolicyEntry
    {
        private readonly PostHandlingAction _postHandlingAction;
        private readonly IExceptionHandler[] _handlers;

        public ExceptionPolicyEntry(Type exceptionType, PostHandlingAction postHandlingAction, IEnumerable<IExceptionHandler> handlers)
        {
            ExceptionType = exceptionType;
            _postHandlingAction = postHandlingAction;
            _handlers = handlers.ToArray();
        }

        public Type ExceptionType { get; }

        internal bool Handle(Exception exception, out Exception exceptionToThrow)
        {
            var handlingInstanceId = Guid.NewGuid();
            var current = exception;
            foreach (var handler in _handlers)
            {
                try
                {
                    current = handler.HandleException(current, handlingInstanceId);
                }
                catch (Exception handlerException)
                {
                    throw new ExceptionHandlingException($"Unable to handle exception: '{handler.GetType().Name}'.", handlerException);
                }
            }
            switch (_postHandlingAction)
            {
                case PostHandlingAction.ThrowNewException:
                    exceptionToThrow = current;
                    return true;
                case PostHandlingAction.NotifyRethrow:
                    exceptionToThrow = null;
                    return true;
                default:
                    exceptionToThrow = null;
                    return false;
            }
        }
    }

    /// <summary>Raised when the block itself cannot handle an exception.</summary>
    [Serializable]
    public class ExceptionHandlingException : Exception
    {
        public ExceptionHandlingException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
