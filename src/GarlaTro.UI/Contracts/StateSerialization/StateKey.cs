/*
 * Identifies a version of a saved state type by a version number, an id and a type name computed
 * from a Type. Two keys are equal when version and type name match; the id is kept and serialized
 * but takes no part in equality or hashing. The type name is built recursively over generic
 * arguments and can be pinned by StateKeyTypeRedirectAttribute.
 */
namespace GarlaTro.UI.Contracts.StateSerialization
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Runtime.Serialization;

    using BrariVan.Common;
    using BrariVan.Common.Helpers;

    [DataContract(Namespace = "WADK", Name = "StateKey")]
    [ImmutableObject(true)]
    [Serializable]
    public struct StateKey : IEquatable<StateKey>
    {
        #region Constants and Fields

        [DataMember(Name = "version", IsRequired = true, Order = 0)]
        private readonly int _version;

        [DataMember(Name = "id", IsRequired = true, Order = 1)]
        private readonly Guid _id;

        [DataMember(Name = "stateObjectTypeFullName", IsRequired = true, Order = 2)]
        private readonly string _stateObjectTypeFullName;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Internal, so outside this assembly keys come from StateKey&lt;TData&gt;. A default
        /// StateKey has a null type name and so never equals a constructed one.
        /// </summary>
        internal StateKey(int version, Guid id, Type stateObjectType)
        {
            Guard.ArgumentIsNotNull(stateObjectType, "stateObjectType");

            this._version = version;
            this._id = id;
            this._stateObjectTypeFullName = FormatTypeName(stateObjectType);
        }

        #endregion

        #region Properties

        public int Version
        {
            get
            {
                return this._version;
            }
        }

        public Guid Id
        {
            get
            {
                return this._id;
            }
        }

        public string StateObjectTypeFullName
        {
            get
            {
                return this._stateObjectTypeFullName;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// object.Equals boxes both keys and reaches Equals(StateKey) through the Equals(object)
        /// override.
        /// </summary>
        public static bool operator ==(StateKey first, StateKey second)
        {
            return object.Equals(first, second);
        }

        public static bool operator !=(StateKey first, StateKey second)
        {
            return !(first == second);
        }

        /// <summary>
        /// Hashes the same two fields that Equals compares, so keys that differ only in id land in
        /// the same bucket, as equal keys must.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(this._version, this._stateObjectTypeFullName);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return obj is StateKey && this.Equals((StateKey)obj);
        }

        public override string ToString()
        {
            return $"key version: '{this.Version}' for type: '{this.StateObjectTypeFullName}'";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Example: two keys with version 2 and type name "A.Foo, B" are equal even when their ids
        /// differ, while version 3 with the same name is not.
        /// </summary>
        public bool Equals(StateKey other)
        {
            return object.Equals(this._version, other._version) && string.Equals(this._stateObjectTypeFullName, other._stateObjectTypeFullName);
        }

        /// <summary>
        /// Builds the namespace, a dot and Name, then the generic argument names in brackets, then
        /// a comma and the assembly's simple name. For a Box&lt;Foo&gt; in namespace A and assembly
        /// B this gives "A.Box`1[A.Foo, B], B". The assembly version, culture and token are left
        /// out, so keys still match after the assembly version changes.
        /// </summary>
        private static string FormatTypeName(Type type)
        {
            // Only attributes declared on the type itself are read. A redirect replaces the whole
            // name, including generic arguments and assembly, so its string must match the earlier
            // computed name exactly.
            var typeRedirect =
                type.GetCustomAttributes(false).OfType<StateKeyTypeRedirectAttribute>().SingleOrDefault();
            if (typeRedirect != null)
            {
                return typeRedirect.PreviousTypeName;
            }

            var stringBuilder = new StringBuilder().Append(type.Namespace).Append(".").Append(type.Name);

            var genericArguments = type.IsGenericType ? type.GetGenericArguments() : new Type[0];
            if (genericArguments.Length > 0)
            {
                // Each generic argument goes through the same formatting, so a redirect on an
                // argument type also applies inside the brackets.
                stringBuilder.Append('[').Append(string.Join(", ", (from ga in genericArguments select FormatTypeName(ga)))).Append(']');
            }

            var assemblyName = type.Assembly.GetName();
            stringBuilder.Append(", ").Append(assemblyName.Name);
            return stringBuilder.ToString();
        }

        #endregion
    }
}
