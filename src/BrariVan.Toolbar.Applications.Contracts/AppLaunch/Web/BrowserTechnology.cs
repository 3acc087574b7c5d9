/*
 * Pairs an engine descriptor with a container type and gives the pair value equality. The engine
 * comparison defers to BrowserEngineDescriptor equality, so two technologies match when engine
 * type, engine id and container agree.
 */
using System;

using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web
{
    public sealed class BrowserTechnology : IEquatable<BrowserTechnology>
    {
        public BrowserTechnology(BrowserEngineDescriptor engine, BrowserContainerType container)
        {
            this.Engine = engine;
            this.Container = container;
        }

        public BrowserEngineDescriptor Engine { get; private set; }

        public BrowserContainerType Container { get; private set; }

        public override string ToString()
        {
            // The triple braces print literal braces around the engine's own ToString, giving
            // "Engine: {Type: ...}, Container: ...".
            return $"Engine: {{{this.Engine}}}, Container: {this.Container}";
        }

        #region IEquatable members

        public bool Equals(BrowserTechnology other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // object.Equals accepts a null Engine on either side, and two null engines count as
            // equal.
            return object.Equals(this.Engine, other.Engine) && this.Container == other.Container;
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

            return obj is BrowserTechnology && Equals((BrowserTechnology)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null engine contributes 0, leaving the container value to decide the hash.
                return ((this.Engine != null ? this.Engine.GetHashCode() : 0) * 397) ^ (int)this.Container;
            }
        }

        public static bool operator ==(BrowserTechnology left, BrowserTechnology right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(BrowserTechnology left, BrowserTechnology right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
