// Stand-in for the GameAnalytics SDK's Unity package: it sends nothing. It keeps and prints each
// progression event, and drops the events sent before Initialize with a warning, as the SDK does.
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        public static readonly List<string> Events = new();
        static bool initialized;

        public static void Initialize()
        {
            initialized = true;
            Console.WriteLine("GameAnalytics: initialized");
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            if (!initialized)
            {
                Console.WriteLine("GameAnalytics warning: not initialized, event dropped: " + progression01);
                return;
            }
            Events.Add(progressionStatus + " " + progression01);
            Console.WriteLine("GameAnalytics: " + progressionStatus + " " + progression01);
        }
    }
}
