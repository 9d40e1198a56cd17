// Stand-in for the CSharpAnalytics package (usage analytics), which no registry here serves.
// It has only the member IPPLib calls and sends nothing anywhere.
namespace CSharpAnalytics
{
    /// <summary>
    /// Entry point of the analytics client.
    /// </summary>
    public static class AutoMeasurement
    {
        public static AnalyticsClient Client { get; } = new AnalyticsClient();
    }

    /// <summary>
    /// Accepts events and drops them.
    /// </summary>
    public class AnalyticsClient
    {
        public void TrackEvent(string action, string category, string label)
        {
        }
    }
}
