using System.Windows.Media;

namespace BrariVan.Controls
{
    /// <summary>
    /// Lays out an element of type T off screen, so its desired size is known before it is shown.
    /// </summary>
    public interface IElementRenderer<in T>
    {
        void Render(T element);

        void Render(object element);

        void InvalidateVisualParent(Visual visual);
    }
}
