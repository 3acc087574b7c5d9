/*
 * Immutable description of a browser engine: type, id, version alias, bitness, plugin flag and
 * optional startup parameters. Identity rests only on Type and Id, so equality, hashing and the ==
 * and != operators ignore the other four fields.
 */
using System;

using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web
{
    public sealed class BrowserEngineDescriptor : IEquatable<BrowserEngineDescriptor>
    {
        public BrowserEngineDescriptor(
            BrowserEngineType type, 
            string id, 
            string versionAlias, 
            bool flashPluginEnabled, 
            bool is64BitBrowser,
            string initialParams = null)
        {
            this.Type = type;
            this.Id = id;
            this.VersionAlias = versionAlias;
            this.Is64BitBrowser = is64BitBrowser;
            this.FlashPluginEnabled = flashPluginEnabled;
            this.InitialParams = initialParams;

        }

        public BrowserEngineType Type { get; }

        public string Id { get; }

        public string VersionAlias { get; }

        public string InitialParams { get; }

        public bool Is64BitBrowser { get; }

        public bool FlashPluginEnabled { get; }

        /// <summary>
        /// Id and Is64BitBrowser are not printed, and InitialParams is appended only when it is
        /// non-empty.
        /// </summary>
        public override string ToString()
        {
            string _baseString = $"Type: {Type}, VersionAlias: {VersionAlias}, FlashPluginEnabled: {FlashPluginEnabled}";
            if (!string.IsNullOrEmpty(InitialParams))
            {
                _baseString = _baseString + $", Initial params {InitialParams}";
            }
            return _baseString;
        }

        #region IEquatable members

        public bool Equals(BrowserEngineDescriptor other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two descriptors with the same type and id but different VersionAlias, bitness or
            // InitialParams compare equal; Id is compared ordinally and is case-sensitive.
            return this.Type == other.Type && string.Equals(this.Id, other.Id);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is BrowserEngineDescriptor && Equals((BrowserEngineDescriptor)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The hash combines only the fields Equals checks, so equal descriptors hash
                // alike; unchecked lets the multiplication wrap instead of throwing.
                return ((int)this.Type * 397) ^ (this.Id != null ? this.Id.GetHashCode() : 0);
            }
        }

        public static bool operator ==(BrowserEngineDescriptor left, BrowserEngineDescriptor right)
        {
            // The static object.Equals handles null on either side, so null == null is true,
            // before it calls the override.
            return Equals(left, right);
        }

        public static bool operator !=(BrowserEngineDescriptor left, BrowserEngineDescriptor right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
