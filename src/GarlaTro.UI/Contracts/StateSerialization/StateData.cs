/*
 * Holds one unit of saved state: a StateKey naming the versioned data type, and the JSON object
 * that holds the data itself. The class is marked for data contract serialization with fixed
 * member names and order.
 */
using System;
using System.Runtime.Serialization;

using Newtonsoft.Json.Linq;

namespace GarlaTro.UI.Contracts.StateSerialization
{
    [Serializable]
    [DataContract(Namespace = "WADK", Name = "StateData")]
    public sealed class StateData
    {
        #region Constructors and Destructors

        public StateData(StateKey stateKey, JObject data)
        {
            this._stateKey = stateKey;
            this._data = data;
        }

        #endregion

        #region Fields

        private StateKey _stateKey;

        private JObject _data;

        #endregion

        #region Properties

        /// <summary>
        /// Both members are required, so deserializing input that lacks "key" or "data" fails
        /// instead of giving a half-filled object. The contract namespace, names and orders must
        /// stay unchanged for stored state to read back.
        /// </summary>
        [DataMember(Name = "key", IsRequired = true, Order = 0)]
        public StateKey StateKey
        {
            get
            {
                return this._stateKey;
            }
            set
            {
                this._stateKey = value;
            }
        }

        [DataMember(Name = "data", IsRequired = true, Order = 1)]
        public JObject Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        #endregion
    }
}
