/*
 * Supplies time stamps as TimeSpan values.
 */
using System;

namespace GarlaTro.Core.Logging
{
    internal interface ITimeStampProvider
    {
        TimeSpan GetTimeStamp();
    }
}
