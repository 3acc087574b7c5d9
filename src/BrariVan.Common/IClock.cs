using System;
using System.Collections.Generic;

namespace BrariVan.Common
{
    public interface IClock
    { 
        UtcTime CurrentBusinessTime { get; }

        /// <summary>
        /// Moves a date forward by a count of business days, skipping non-business days.
        /// </summary>
        UtcTime AddBusinessDays(UtcTime startDate, int numberOfBusinessDays);

        /// <summary>
        /// Overload where holiday dates are also skipped.
        /// </summary>
        UtcTime AddBusinessDays(UtcTime startDate, int numberOfBusinessDays, HashSet<UtcTime> holidays);

        UtcTime GetCurrentBusinessDate(HashSet<UtcTime> holidays);     
    }   
}
