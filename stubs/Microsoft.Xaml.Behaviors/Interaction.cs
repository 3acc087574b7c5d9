// Stand-in for the Microsoft.Xaml.Behaviors library: the attached collection of behaviors of an
// object; a collection set on an object is attached to it.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Unlike the library's Interaction, this stub has only the behaviors attached property, with
    /// no triggers property and no GetTriggers.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction),
                new FrameworkPropertyMetadata(OnBehaviorsChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var oldCollection = (BehaviorCollection)args.OldValue;
            var newCollection = (BehaviorCollection)args.NewValue;
            if (oldCollection == newCollection)
                return;
            if (oldCollection?.AssociatedObject != null)
                oldCollection.Detach();
            if (newCollection != null && obj != null)
                newCollection.Attach(obj);
        }
    }
}
