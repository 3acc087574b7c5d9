/*
 * Declares resource keys for calendar styles and templates as ComponentResourceKey values owned by
 * this class; a dictionary entry matches only when its key names this same type and id string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

namespace BrariVan.Controls.StyleDictionaries
{
	/// <summary>
	/// Shared resources for AutobahnCalendars.
	/// </summary>
	public class CommonAutobahnCalendars
	{
		/// <summary>
		/// Ids are plain strings, so renaming one breaks every lookup that still uses the old id.
		/// </summary>
		public static readonly ResourceKey DefaultCalendarKey = new ComponentResourceKey(typeof(CommonAutobahnCalendars), "DefaultCalendar");
		public static readonly ResourceKey CalendarDayButtonStyleKey = new ComponentResourceKey(typeof(CommonAutobahnCalendars), "CalendarDayButtonStyle");
		public static readonly ResourceKey CalendarItemStyleKey = new ComponentResourceKey(typeof(CommonAutobahnCalendars), "CalendarItemStyle");

		public static readonly ResourceKey DateBoxCalendarKey = new ComponentResourceKey(typeof(CommonAutobahnCalendars), "DateBoxCalendar");

	}
}
