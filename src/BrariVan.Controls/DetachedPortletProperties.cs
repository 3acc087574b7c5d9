/*
 * Declares three attached properties of type Guid?, an owner portlet id, a dashboard id and a view
 * id, that any DependencyObject can carry, each read and written through its own static Get and
 * Set pair.
 */
using System;
using System.Windows;

namespace BrariVan.Controls
{
    public class DetachedPortletProperties
    {
        /// <summary>
        /// Registered without metadata, so each id reads as null until it is set, and a null means
        /// the id was never assigned or was cleared.
        /// </summary>
        public static readonly DependencyProperty OwnerPortletIdProperty =
            DependencyProperty.RegisterAttached("OwnerPortletId", typeof(Guid?), typeof(DetachedPortletProperties));

		public static readonly DependencyProperty DashboardIdProperty =
			DependencyProperty.RegisterAttached("DashboardId", typeof(Guid?), typeof(DetachedPortletProperties));

		public static readonly DependencyProperty ViewIdProperty =
			DependencyProperty.RegisterAttached("ViewId", typeof(Guid?), typeof(DetachedPortletProperties));

		#region Public API

		/// <summary>
		/// Unboxes the stored value back to Guid?; the cast also holds for null because the
		/// property type is nullable.
		/// </summary>
		public static Guid? GetOwnerPortletId(DependencyObject obj)
        {
            return (Guid?)obj.GetValue(OwnerPortletIdProperty);
        }

        public static void SetOwnerPortletId(DependencyObject obj, Guid? portletId)
        {
            obj.SetValue(OwnerPortletIdProperty, portletId);
        }

        public static Guid? GetDashboardId(DependencyObject obj)
        {
            return (Guid?)obj.GetValue(DashboardIdProperty);
        }

        public static void SetDashboardId(DependencyObject obj, Guid? dashboardId)
        {
			obj.SetValue(DashboardIdProperty, dashboardId);
		}

		/// <summary>
		/// Retrieves the owner view Id for the detached portlet property.
		/// </summary>
		/// <param name="obj">Holds the view Id</param>
		/// <returns>Owner view Id</returns>
		public static Guid? GetViewId(DependencyObject obj)
		{
			return (Guid?)obj.GetValue(ViewIdProperty);
		}

        /// <summary>
        /// The Guid? parameter keeps the stored value of the registered type, so GetViewId's cast
        /// cannot fail.
        /// </summary>
        public static void SetViewId(DependencyObject obj, Guid? viewId)
        {
            obj.SetValue(ViewIdProperty, viewId);
        }
        #endregion
    }
}
