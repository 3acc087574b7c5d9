/*
 * Gives instance factories their constructor arguments. Prerequisite values come from the wrapped
 * callback context, while values set by type, or by type and name, live in a dictionary created on
 * first use.
 */
namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    using BrariVan.Common;
    using System.Collections.Generic;
    using GarlaTro.Contracts.Prerequisites;

    internal sealed class FactoryContext : IFactoryContext
    {
        private readonly IPrerequisiteCallbackContext _context;
        private Dictionary<ParameterDependencyKey, object> _parameterValues;

        public FactoryContext(IPrerequisiteCallbackContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));
            _context = context;
        }

        /// <summary>
        /// Created under a lock on the wrapped context, with a second null check so that racing
        /// first callers share one dictionary.
        /// </summary>
        private Dictionary<ParameterDependencyKey, object> ParameterValues
        {
            get
            {
                if (_parameterValues == null)
                {
                    lock (_context)
                    {
                        if (_parameterValues == null)
                            _parameterValues = new Dictionary<ParameterDependencyKey, object>();
                    }
                }

                return _parameterValues;
            }
        }

        public T GetParameterValue<T>(string parameterName)
        {
            // The key is the type argument plus the name, so a value set as string "x" is not
            // found by asking for object "x". An absent key throws KeyNotFoundException from the
            // indexer.
            var key = new ParameterDependencyKey(typeof(T), parameterName);
            return (T)ParameterValues[key];
        }

        public T GetParameterValue<T>(Prerequisite<T> prerequisite)
        {
            return _context.Get(prerequisite);
        }

        public void SetParameterValue<T>(T value)
        {
            // Stores under a null name, which a lookup with a null name would find; a later set
            // for the same key replaces the value.
            var key = new ParameterDependencyKey(typeof(T));
            ParameterValues[key] = value;
        }

        public void SetParameterValue<T>(string parameterName, T value)
        {
            var key = new ParameterDependencyKey(typeof(T), parameterName);
            ParameterValues[key] = value;
        }
    }
}
