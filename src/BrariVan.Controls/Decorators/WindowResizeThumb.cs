using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace BrariVan.Controls.Decorators
{
    public class WindowResizeThumb : Thumb
    {
        #region Dependency Properties

        public static readonly DependencyProperty UseDragOverrideProperty =
                    DependencyProperty.Register("UseDragOverride", typeof(bool), typeof(WindowResizeThumb), new PropertyMetadata(false));

        #endregion //Dependency Properties

        #region Properties

        /// <summary>
        /// Forces the thumb to use the DragDelta event even when a default drag action is available
        /// </summary>
        public bool UseDragOverride
        {
            get
            {
                return (bool)GetValue(UseDragOverrideProperty);
            }
            set
            {
                SetValue(UseDragOverrideProperty, value);
            }
        }

        #endregion //Properties

        #region Base Class Overrides

        #region OnMouseLeftButtonDown

        /// <summary>
        /// Do not perform default behavior if the UseDragOverride has been set
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // When set, the base handling is skipped, so a left press does not start this thumb's
            // own drag and it raises no drag events from it.
            if (this.UseDragOverride == false)
            {
                base.OnMouseLeftButtonDown(e);
            }
        }

        #endregion //OnMouseLeftButtonDown

        #endregion //Base Class Overrides
    }
}
