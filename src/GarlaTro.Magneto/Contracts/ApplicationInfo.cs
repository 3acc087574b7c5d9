namespace GarlaTro.Magneto.Contracts
{
    using System.Windows.Media;

    /// <summary>
    /// Immutable type which represents application info
    /// </summary>
    public sealed class ApplicationInfo : IApplicationInfo
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="ApplicationInfo" /> class.</summary>
        /// <param name="name">The name.</param>
        /// <param name="version">The version.</param>
        /// <param name="iconSource">The icon source.</param>
        /// <param name="brandIconSource">The brand icon source.</param>
        public ApplicationInfo(string name, string version, ImageSource iconSource, ImageSource brandIconSource)
        {
            this.Name = name;
            this.Version = version;
            // Both images are frozen, which makes the caller's instances unmodifiable from then
            // on. A null image, or one that cannot be frozen, throws here, so both images are
            // required.
            iconSource.Freeze();
            this.Icon = iconSource;
            brandIconSource.Freeze();
            this.BrandIcon = brandIconSource;
        }

        #endregion

        #region Properties

        /// <inheritdoc/>
        /// <exclude />
        public string Name { get; private set; }

        /// <inheritdoc/>
        /// <exclude />
        public string Version { get; private set; }

        /// <inheritdoc/>
        /// <exclude />
        public ImageSource Icon { get; private set; }
        
        /// <inheritdoc/>
        /// <exclude />
        public ImageSource BrandIcon { get; private set; }

        #endregion

        #region Instance methods

        /// <inheritdoc/>
        /// <exclude />
        public override string ToString()
        {
            return string.Format("Name: {0}, version: {1}", this.Name, this.Version);
        }

        #endregion
    }
}
