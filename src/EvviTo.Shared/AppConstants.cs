/*
 * Holds the application's display names and a lookup from numbers to LED colour names.
 */
using System.Collections.Generic;

namespace EvviTo.Shared
{
    public class AppConstants
    {
        public const string ApplicationName = "AIRBRIO";
        public const string BluetoothApplicationName = "Airbrio";
        /// <summary>
        /// Static and shared by all callers. Only keys 1 to 5 exist, so indexing with 0 or 6 throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, string> MidiToLedColourMapping =
           new Dictionary<int, string> { { 1, "Amber" },
                                         { 2, "Blue" },
                                         { 3, "Green" },
                                         { 4, "Red" },
                                         { 5, "Yellow" }};

    }
}
