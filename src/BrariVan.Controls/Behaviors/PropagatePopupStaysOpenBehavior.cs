/*
 * When attached inside another popup found by ViewUtilities.TryFindParent, binds this popup's
 * StaysOpen one-way to the container's, so the inner popup follows the outer one's setting.
 * Detaching removes that binding.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    public class PropagatePopupStaysOpenBehavior : Behavior<Popup>
    {
        protected override void OnAttached()
        {
            // With no containing popup, nothing is bound and StaysOpen keeps its own value.
            if (ViewUtilities.TryFindParent(AssociatedObject, out DependencyObject containingPopup))
            {
                AssociatedObject.SetBinding(Popup.StaysOpenProperty, new Binding
                {
                    Source = containingPopup,
                    Path = new PropertyPath(Popup.StaysOpenProperty.Name),
                    Mode = BindingMode.OneWay
                });
            }
        }

        protected override void OnDetaching()
        {
            BindingOperations.ClearBinding(AssociatedObject, Popup.StaysOpenProperty);
        }
    }
}
