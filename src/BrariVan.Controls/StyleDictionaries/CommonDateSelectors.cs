/*
 * Supplies resource keys for the date selector, its calendar, calendar item and day button styles.
 * Two field names drop the DateSelector prefix that their ids carry, so XAML must use the full id,
 * e.g. DateSelectorCalendarItemStyle.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
    public static class CommonDateSelectors
    {
        public static readonly ResourceKey CalendarDayButtonStyleKey = new ComponentResourceKey(typeof(CommonDateSelectors), "DateSelectorCalendarDayButtonStyle");
        public static readonly ResourceKey CalendarItemStyleKey = new ComponentResourceKey(typeof(CommonDateSelectors), "DateSelectorCalendarItemStyle");
        public static readonly ResourceKey DateSelectorCalendarKey = new ComponentResourceKey(typeof(CommonDateSelectors), "DateSelectorCalendar");
        public static readonly ResourceKey DefaultDateSelectorKey = new ComponentResourceKey(typeof(CommonDateSelectors), "DefaultDateSelector");
    }
}
