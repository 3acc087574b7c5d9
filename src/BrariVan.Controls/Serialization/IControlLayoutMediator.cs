using System.Windows;

namespace BrariVan.Controls.Serialization
{
    /// <summary>
    /// Copies the layout of a control into a serializable layout and back.
    /// </summary>
    internal interface IControlLayoutMediator
    {
        void GetLayout(DependencyObject instance, ISerializableLayout layout);

        void SetLayout(ISerializableLayout layout, DependencyObject instance);
    }
}
