using System;
using System.Globalization;

namespace TCar
{
    // Times of the save slots: saveTime is DateTime ticks, the file stamp "_yyyyMMdd_HHmmss_fff"
    // makes "game_<stamp>.json" (GameBase lists "game_*.json"), the time stamp labels a slot.
    public static class SaveTime
    {
        public static long toLongTime(DateTime dtime)
        {
            return dtime.Ticks;
        }

        public static string toFileStamp(long time)
        {
            // Invariant culture keeps the stamp's digits and separators the same on every locale,
            // so file names always match "game_*.json".
            return new DateTime(time).ToString("_yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture);
        }

        public static string toTimeStamp(DateTime dtime)
        {
            return dtime.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }
    }
}
