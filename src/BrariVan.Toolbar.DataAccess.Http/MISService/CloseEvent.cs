/*
 * Builds the payload of a close event: the uptime, a shutdown type, usually a reason, and an
 * optional timestamp. UserRequest and AlreadyAnotherInstanceRunning are sent as the shutdown type
 * alone. Any other reason goes in 'reason', with shutdown type NORMAL when graceful and the
 * serialized UserRequest otherwise.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Time;
using BrariVan.Toolbar.DataAccess.Analytic;
using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.DataAccess.Http.MISService
{
    internal class CloseEvent : BaseMisEvent
    {
        public override string EventName => "close-event";

        public CloseEvent(
            long upTimeMs,
            ShutdownReason shutdownReason,
            bool gracefully = true,
            DateTime? closeDate = null
        )
        {
            Data = new Dictionary<string, object>
            {
                { "upTimeMs", upTimeMs }
            };
            if (shutdownReason == ShutdownReason.UserRequest
                || shutdownReason == ShutdownReason.AlreadyAnotherInstanceRunning)
            {
                Data.Add("shutdownType", Serialize(shutdownReason));
            }
            else
            {
                if (!gracefully)
                {
                    Data.Add("shutdownType", Serialize(ShutdownReason.UserRequest));
                    Data.Add("reason", Serialize(shutdownReason));
                }
                else
                {
                    Data.Add("shutdownType", "NORMAL");
                    Data.Add("reason", Serialize(shutdownReason));
                }
            }

            if (closeDate.HasValue)
            {
                // Added only when a close date is given, converted to Unix milliseconds.
                Data.Add("timestamp", UnixTimeConverter.GetUnixTimestampMillis(closeDate.Value));
            }
        }

        /// <summary>
        /// Wire form of a reason: the enum name passed through CamelCaseToSnakeCase, then
        /// upper-cased.
        /// </summary>
        private static string Serialize(ShutdownReason shutdownReason)
        {
            return StringHelper.CamelCaseToSnakeCase(shutdownReason.ToString()).ToUpper();
        }
    }
};
