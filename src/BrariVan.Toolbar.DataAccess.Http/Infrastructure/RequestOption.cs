/*
 * Provides named values so request settings read clearly where they are used, e.g. DisableRetry
 * instead of a bare false. The keep-alive, retry and auto-redirect fields are plain true/false
 * flags, and the timeouts range from 5 seconds to 2 minutes.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{




    public static class RequestOption
    {
        public static readonly bool EnableKeepAlive = true;
        public static readonly bool DisableKeepAlive = false;
        public static readonly bool EnableRetry = true;
        public static readonly bool DisableRetry = false;
        public static readonly bool EnableAutoRedirect = true;
        public static readonly bool DisableAutoRedirect = false;


        public static readonly TimeSpan TimeoutIs2Min = TimeSpan.FromSeconds(120);
        public static readonly TimeSpan TimeoutIs1Min = TimeSpan.FromSeconds(60);
        public static readonly TimeSpan TimeoutIs40Sec = TimeSpan.FromSeconds(40);
        public static readonly TimeSpan TimeoutIs20Sec = TimeSpan.FromSeconds(20);
        public static readonly TimeSpan TimeoutIs10Sec = TimeSpan.FromSeconds(10);
        public static readonly TimeSpan TimeoutIs5Sec = TimeSpan.FromSeconds(5);
    }
}
