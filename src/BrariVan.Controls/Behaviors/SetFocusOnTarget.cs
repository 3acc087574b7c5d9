/*
 * Gives keyboard focus to the action's Target when it is invoked, if that target is a UIElement;
 * any other target is ignored.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    public class SetFocusOnTarget : BindableTargetedTriggerAction
    {
        protected override void Invoke(object parameter)
        {
            if (Target != null && Target is UIElement element)
            {
                element.Focus();
            }
        }
    }
}
