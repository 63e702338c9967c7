using System;

namespace Valbetra.Dornezo.Core
{
    public static class DateTimeConverter
    {
        /// <summary>
        /// Inverse of HistoryParser.DateTimeToUnixTimestamp: seconds after the Unix epoch taken in
        /// local time.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(int unixTimeStamp)
        {
            return new DateTime(1970, 1, 1).ToLocalTime().AddSeconds(unixTimeStamp);
        }
    }
}
