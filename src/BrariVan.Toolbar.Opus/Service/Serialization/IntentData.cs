/*
 * Holds the intent parameters for one level of reading, keyed by parameter key, and derives child
 * copies for nested messages and collections. A copy freezes each iterating parameter to its next
 * value and shares the non-iterating ones. OverrideParameter lays a fresh iterating parameter over
 * such a copy. Unknown keys give null or false rather than an exception.
 */
using System;
using System.Collections.Generic;
using Common.Logging;
using BrariVan.Toolbar.Opus.Service.Contracts;

namespace BrariVan.Toolbar.Opus.Service.Serialization {
    internal class IntentData {

        #region ctors

        public IntentData(IEnumerable<IntentParameter> parameters) {

            foreach (IntentParameter intentParameter in parameters) {

                // Copying an iterating parameter consumes its next value from the source, so each
                // copy made from the same parent sees the following item. Non-iterating parameters
                // are shared by reference. A later parameter whose key was already seen replaces
                // the earlier one.
                AddOrUpdateIntentParameter(intentParameter.IterateValues ? new IntentParameter(intentParameter) : intentParameter);
            }

        }

        #endregion

        #region Properties

        public IEnumerable<IntentParameter> Parameters
        {
            get { return _parameters.Values; }
        }

        #endregion

        #region Methods

        public IntentData OverrideParameter(string key, IEnumerable<string> values) {
            // Building the copy runs the constructor above, so every iterating parameter held here
            // is advanced by one.
            var intentData = new IntentData(_parameters.Values);
            intentData.AddOrUpdateIntentParameter(new IntentParameter(key,  values, true));
            return intentData;
        }

        public bool TryGetNextValue(string key, out string value) {

            // Exceptions from the parameter, such as running out of values, are logged and
            // reported as a missing value, which lets ReadPrimitive fall back to a default.
            try { 

            IntentParameter intentParameter = GetIntentParameterByKey(key);
            if (intentParameter == null) {
                value = null;
                return false;
            }

            value = intentParameter.GetNextValue();
            return true;

            } catch(Exception ex) {
                Logger.Error(handler => handler("Error getting next Intents value", ex));
                value = null;
                return false;
            }
        }

        public bool TryGetValues(string key, out IList<string> values) {
            IntentParameter intentParameter = GetIntentParameterByKey(key);
            if (intentParameter == null) {
                values = null;
                return false;
            }
            // Returns the parameter's own list, not a copy.
            values = intentParameter.Values;
            return true;

        }

        #endregion

        #region Implementation

        private static readonly ILog Logger = LogManager.GetLogger<IntentData>();

        private readonly Dictionary<string, IntentParameter> _parameters = new Dictionary<string, IntentParameter>();




        private void AddOrUpdateIntentParameter(IntentParameter parameter) {
            _parameters[parameter.Key] = parameter;
        }

        private IntentParameter GetIntentParameterByKey(string key) {

            IntentParameter value;
            if (! _parameters.TryGetValue(key, out value)) {
                return null;
            }
            return value;
        }

        #endregion

    }

}
