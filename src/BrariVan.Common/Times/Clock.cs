/*
 * Business-day arithmetic on UtcTime, with UtcTime.Now as the current time. Every public path ends
 * in SkipWeekendAndHolidays. That method moves a date forward until it is not a Saturday, not a
 * Sunday, not an exact holiday entry, and does not share month and day with a holiday entry whose
 * year is 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Common.Times {
    internal class Clock : IClock {
        public UtcTime CurrentBusinessTime => UtcTime.Now;

        public UtcTime AddBusinessDays(UtcTime startDate, int numberOfBusinessDays) {
            return AddBusinessDays(startDate, numberOfBusinessDays, new HashSet<UtcTime>());
        }

        public UtcTime AddBusinessDays(UtcTime startDate, int numberOfBusinessDays, HashSet<UtcTime> holidays) {
            // With zero days, the start date is returned if it is a business day, otherwise the
            // next business day. A negative count skips the loop below and returns the start date
            // unchanged.
            if (numberOfBusinessDays == 0) {
                return SkipWeekendAndHolidays(startDate, holidays);
            }

            // Each step adds one day and then skips forward. From a Friday with 1 day and no
            // holidays, Saturday is reached and skipped to Monday.
            for (int offset = 1; offset <= numberOfBusinessDays; offset++) {
                startDate = AddOneBusinessDay(startDate, holidays);
            }

            return startDate;
        }

        public UtcTime GetCurrentBusinessDate(HashSet<UtcTime> holidays) {
            var currentBusinessTime = CurrentBusinessTime;
            // Rebuilds the date from year, month and day, so the time of day cannot prevent an
            // exact match in the holidays set.
            return SkipWeekendAndHolidays( new UtcTime(currentBusinessTime.Year, currentBusinessTime.Month, currentBusinessTime.Day), holidays);;
        }

        private static UtcTime AddOneBusinessDay(UtcTime startDate, HashSet<UtcTime> holidays) {
            return SkipWeekendAndHolidays(startDate.AddDays(1), holidays);
        }

        private static UtcTime SkipWeekendAndHolidays(UtcTime startDate, HashSet<UtcTime> holidays) {
            // A holiday with Year 1 acts as a yearly date: an entry for 25 December in year 1
            // blocks 25 December in every year. The holiday set is scanned in full for every date
            // checked.
            Func<UtcTime, bool> isWeekenOrHoliday = date => date.IsWeekend() || holidays.Contains(date) ||
                                                            (from item in holidays
                                                                where item.Year == 1 &&
                                                                      item.Month == date.Month &&
                                                                      item.Day == date.Day
                                                                select item).Any();

            for (; isWeekenOrHoliday(startDate); startDate = startDate.AddDays(1)) {
            }

            return startDate;
        }
    }
}
