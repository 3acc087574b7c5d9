/*
 * Selects all text in the target text box and focuses it, queued on the dispatcher instead of run
 * at once.
 */
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    public class SelectAllAndFocusAction : TargetedTriggerAction<TextBoxBase>
    {
        protected override void Invoke(object parameter)
        {
            Dispatcher.BeginInvoke(
                new System.Action(() =>
                {
                    // Both checks are made when the queued call runs, since the target may have
                    // changed or become hidden by then.
                    if (Target != null && Target.IsVisible)
                    {
                        Target.SelectAll();
                        Target.Focus();
                    }
                }));
        }
    }
}
