using System;
using System.Collections.Generic;
using Common.Logging;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Serialization.Container;

namespace BrariVan.Synapse.Serialization.Implementation.Container
{
    /// <summary>
    /// Keyed store of field values for one message level. Each field may hold only one value.
    /// </summary>
    internal class DataContainer : IDataContainer
    {
        private static readonly ILog         Logger     = LogManager.GetLogger(typeof(DataContainer));
        private readonly        Dictionary<IField, Object> _dictionary = new Dictionary<IField, object>();

        #region Implementation of IDataContainer

        /// <summary>
        /// Get value for some field
        /// </summary>
        /// <typeparam name="TU">Type of field</typeparam>
        /// <typeparam name="TV">Type of value</typeparam>
        /// <param name="marker">Field type tag</param>
        /// <param name="field">Field metadata</param>
        /// <returns>Value of field</returns>
        public TV Get<TU, TV>(IDataType<TU, TV> marker, TU field) where TU : IField
        {
            object value;
            if (_dictionary.TryGetValue(field, out value))
            {
                // The cast throws if the value stored under this field has a different type than
                // the marker declares.
                return (TV) value;
            }

            var msg = string.Format("{0} is not found", field);
            Logger.Error(msg);

            // A missing field is logged and raised as an argument error, never returned as a
            // default value.
            throw new ArgumentException(msg);
        }

        /// <summary>
        /// Set a field value
        /// </summary>
        /// <typeparam name="TU">Type of field</typeparam>
        /// <typeparam name="TV">Type of value</typeparam>
        /// <param name="marker">Field type tag</param>
        /// <param name="field">Field metadata</param>
        /// <param name="value">Value of field</param>
        public void Add<TU, TV>(IDataType<TU, TV> marker, TU field, TV value) where TU : IField
        {
            Logger.TraceFormat("Add field '{0}' with value '{1}'", field, value);
            // Dictionary.Add throws on a duplicate field, so each field can be set only once per
            // container.
            _dictionary.Add(field, value);
        }

        #endregion
    }
}
