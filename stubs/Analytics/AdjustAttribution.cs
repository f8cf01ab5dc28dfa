// Stand-in for the Adjust SDK's attribution type (com.adjust.sdk.AdjustAttribution). The app only
// names the type (IAdjustService.AdjustAttributionChanged); no member is read, so it has none.
namespace com.adjust.sdk
{
    public class AdjustAttribution
    {
    }
}
