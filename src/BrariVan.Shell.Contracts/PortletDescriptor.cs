using System.Windows;
using BrariVan.Common.Helpers;

namespace BrariVan.Shell.Contracts
{
    /// <summary>
    /// Describe the structure of a portlet.
    /// </summary>
    [System.Serializable()]
    public struct PortletDescriptor : System.IEquatable<PortletDescriptor>
    {
        /// <summary>
        /// Gets or sets the desired size of the selected portlet.
        /// </summary>
        public Size ContentSize { get; set; }

        /// <summary>
        /// Gets or sets the minimum size of the content control of selected portlet.
        /// </summary>
        public Size MinContentSize { get; set; }

        /// <summary>
        /// Gets or sets the maximum size of the content control of selected portlet.
        /// </summary>
        public Size MaxContentSize { get; set; }

        /// <summary>
        /// Gets or sets the name of associated content service.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the sizing mode of associated content.
        /// </summary>
        public SizingMode SizingMode { get; set; }

        /// <summary>
        /// Indicates whether two PortletDescriptor are equal
        /// </summary>
        /// <param name="left">A PortletDescriptor to be compared</param>
        /// <param name="right">Another PortletDescriptor to be compared</param>
        /// <returns>
        /// <c>true</c> if equal, <c>false</c> otherwise
        /// </returns>
        public static bool operator ==(PortletDescriptor left, PortletDescriptor right)
        {
            // Compares the values field by field; see Equals(PortletDescriptor).
            return left.Equals(right);
        }

        /// <summary>
        /// Indicates whether two PortletDescriptor are not equal
        /// </summary>
        /// <param name="left">A PortletDescriptor to be compared</param>
        /// <param name="right">Another PortletDescriptor to be compared</param>
        /// <returns>
        /// <c>true</c> if not equal, <c>false</c> otherwise
        /// </returns>
        public static bool operator !=(PortletDescriptor left, PortletDescriptor right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Indicates whether an object is equal to this PortletDescriptor.
        /// </summary>
        /// <param name="value">
        /// A <see cref="object"/> to be compared with this value.</param> 
        /// <returns>
        /// <c>True</c> if the object is an equal PortletDescriptor, <c>false</c> otherwise.
        /// </returns>
        public override bool Equals(object value)
        {
            if (value == null)
            {
                return false;
            }

            // An exact type check, so boxed values of any other type are unequal.
            if (value.GetType() != typeof(PortletDescriptor))
            {
                return false;
            }

            return Equals((PortletDescriptor)value);
        }

        public bool Equals(PortletDescriptor value)
        {
            // Sizes are compared with Size equality, and Name with ordinal string equality.
            return ContentSize == value.ContentSize &&
                   MinContentSize == value.MinContentSize &&
                   MaxContentSize == value.MaxContentSize &&
                   Name == value.Name &&
                   SizingMode == value.SizingMode;
        }

        /// <summary>
        /// Returns this PortletDescriptor hash code
        /// </summary>
        /// <returns>
        /// A <see cref="int"/> with this PortletDescriptor hash code
        /// </returns>
        public override int GetHashCode()
        {
            // Name is left out of the hash. Equal descriptors still hash alike, but descriptors
            // that differ only in Name collide.
            return HashCodeHelper.GetHashCode(ContentSize, MinContentSize, MaxContentSize, SizingMode);
        }
    }
}
