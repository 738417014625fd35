// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK): design events and custom
// dimensions, each reported as an "[analytics] gameanalytics ..." line.
using System;
using System.Globalization;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName)
        {
            Console.WriteLine("[analytics] gameanalytics design " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Console.WriteLine("[analytics] gameanalytics design " + eventName + " value=" + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetCustomDimension01(string dimension) { Dimension("01", dimension); }
        public static void SetCustomDimension02(string dimension) { Dimension("02", dimension); }
        public static void SetCustomDimension03(string dimension) { Dimension("03", dimension); }

        /// <summary>
        /// Any value is printed as given; the real SDK accepts only the values listed in its custom
        /// dimension settings.
        /// </summary>
        static void Dimension(string slot, string dimension)
        {
            Console.WriteLine("[analytics] gameanalytics dimension" + slot + "=" + dimension);
        }
    }
}
