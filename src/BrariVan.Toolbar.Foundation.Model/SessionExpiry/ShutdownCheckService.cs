/*
 * Computes the next UTC instant at which a cut-off applies. A CutOffAfter span from the command
 * line takes precedence and is added to the current UTC time. Otherwise the result is the next
 * occurrence of a weekly schedule taken from the CutOffSchedule argument, or Saturday 03:00 when
 * that argument is absent or cannot be parsed.
 */
namespace BrariVan.Toolbar.Foundation.Model.SessionExpiry
{
    using System;

    using global::Common.Logging;
    using Foundation.Configuration;
    using Foundation.Time;

    [ManualRegistration]
    internal class ShutdownCheckService : IShutdownCheckService
    {
        private static readonly ILog Log = LogManager.GetLogger<ShutdownCheckService>();

        private readonly ICommandLineArguments _commandLineArguments;

        private readonly IDateTimeService _dateTimeService;

        public ShutdownCheckService(ICommandLineArguments commandLineArguments, IDateTimeService dateTimeService)
        {
            this._commandLineArguments = commandLineArguments;
            this._dateTimeService = dateTimeService;
        }

        public DateTimeOffset GetNextCutOffPoint()
        {
            var assertionReceivedDateTime = this._dateTimeService.UtcNow();
            if (this._commandLineArguments.CutOffAfter.HasValue)
            {
                return assertionReceivedDateTime.Add(this._commandLineArguments.CutOffAfter.Value);
            }

            return BuildNextCutOffPointBySchedule(assertionReceivedDateTime);
        }

        private DateTimeOffset BuildNextCutOffPointBySchedule(DateTimeOffset assertionReceivedDateTime)
        {
            var cutOffSchedule = GetCutOffSchedule();
            var nextCutOffDateTime = assertionReceivedDateTime;
            // On the cut-off day at or after the cut-off time, start from tomorrow so the loop
            // lands on next week. Example: with Saturday 03:00, Saturday 05:00 moves to Sunday and
            // then to the next Saturday, while Saturday 02:00 stays today.
            if (nextCutOffDateTime.DayOfWeek == cutOffSchedule.DayOfWeek &&
                nextCutOffDateTime.TimeOfDay >= cutOffSchedule.TimeOfDay)
            {
                nextCutOffDateTime = nextCutOffDateTime.AddDays(1);
            }

            // Advances at most six days to reach the scheduled weekday.
            while(nextCutOffDateTime.DayOfWeek != cutOffSchedule.DayOfWeek)
            {
                nextCutOffDateTime = nextCutOffDateTime.AddDays(1);
            }

            // Keeps only the date, replaces the time with the schedule's hours and minutes
            // (seconds zero), and marks the result UTC for the implicit conversion to
            // DateTimeOffset.
            return new DateTime(nextCutOffDateTime.Year, nextCutOffDateTime.Month, nextCutOffDateTime.Day, cutOffSchedule.TimeOfDay.Hours, cutOffSchedule.TimeOfDay.Minutes, 0, DateTimeKind.Utc);
        }

        private CutOffSchedule GetCutOffSchedule()
        {
            if (!string.IsNullOrEmpty(this._commandLineArguments.CutOffSchedule))
            {
                if (CutOffSchedule.TryParse(this._commandLineArguments.CutOffSchedule, out var result))
                {
                    return result!;
                }

                // A value that cannot be parsed is logged and replaced by the default instead of
                // failing.
                Log.Info("Could not parse /CutOffSchedule param from cmd-line: " + this._commandLineArguments.CutOffSchedule + ". Using default schedule");
            }

            return new CutOffSchedule(DayOfWeek.Saturday, new TimeSpan(3, 0, 0));
        }
    }
}
