/*
 * Builds a timeshift playlist URL, e.g. base X gives X/timeshift_abs-<Unix
 * start>.m3u8?token=<session id>.
 */
using System;
using Rg.Forms.Extensions.System;

namespace Valtevel.Services.Url
{
    public static class VideoUrlService
    {
        public static string GetUrlFromTimeshiftAndStartTime(string timeshift, DateTime startTime, string sessionId)
        {
            return $"{timeshift}/timeshift_abs-{startTime.ToUnixTimestamp()}.m3u8?token={sessionId}";
        }
    }
}
