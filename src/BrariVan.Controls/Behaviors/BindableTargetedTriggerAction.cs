using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// A trigger action whose target is a dependency property, so it can be bound. With no Target
    /// set, the derived actions do nothing.
    /// </summary>
    public abstract class BindableTargetedTriggerAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(object), typeof(BindableTargetedTriggerAction));

        public object Target
        {
            get { return GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }
    }
}
