/*
 * Parses a weekly cut-off written as a day name, a pipe and hours:minutes, for example
 * "Saturday|3:00", into a day of week and a time of day. TryParse reports failure with false and a
 * null result instead of throwing.
 */
namespace BrariVan.Toolbar.Foundation.Model.SessionExpiry
{
    using System;
    using System.Text.RegularExpressions;

    public class CutOffSchedule
    {
        /// <summary>
        /// The pattern is not anchored, so it may match inside a longer string; hours and minutes
        /// accept one or two digits each.
        /// </summary>
        private static readonly Regex CutOffScheduleRegex = new Regex(@"(?<dayOfWeek>\w+)\|(?<hours>\d\d?):(?<minutes>\d\d?)");

        public CutOffSchedule(DayOfWeek dayOfWeek, TimeSpan timeOfDay)
        {
            DayOfWeek = dayOfWeek;
            TimeOfDay = timeOfDay;
        }

        public DayOfWeek DayOfWeek { get; }

        public TimeSpan TimeOfDay { get; }

        public static bool TryParse(string rawString, out CutOffSchedule? parsed)
        {
            if (!CutOffScheduleRegex.IsMatch(rawString))
            {
                parsed = null;
                return false;
            }

            var groups = CutOffScheduleRegex.Match(rawString).Groups;
            var dayOfWeekString = groups["dayOfWeek"].Value;
            var hoursNumber = int.Parse(groups["hours"].Value);
            var minutesNumber = int.Parse(groups["minutes"].Value);
            // Enum.TryParse also accepts numeric text such as "3", and IsDefined then limits it to
            // 0–6; the latest accepted time is 23:59, so "Sunday|24:00" fails.
            if (!Enum.TryParse(dayOfWeekString, ignoreCase: true, out DayOfWeek resultDayOfWeek) ||
                !Enum.IsDefined(typeof(DayOfWeek), resultDayOfWeek) ||
                hoursNumber > 23 || minutesNumber > 59)
            {
                parsed = null;
                return false;
            }

            parsed = new CutOffSchedule(resultDayOfWeek, new TimeSpan(hoursNumber, minutesNumber, 0));
            return true;
        }
    }
}
