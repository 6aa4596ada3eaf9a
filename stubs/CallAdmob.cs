// Stand-in for the ad service (the Admob plug-in), which cannot run here: it shows nothing;
// ShowFullAd reports an interstitial as shown.
namespace admob
{
    public enum AdSize { Banner, SmartBanner }
    public enum AdPosition { BOTTOM_CENTER, TOP_CENTER }
}

public class CallAdmob
{
    public static readonly CallAdmob Instance = new CallAdmob();

    public void showBannerRelative(admob.AdSize size, admob.AdPosition position) { }

    public void hideBannerRelative() { }

    public void ShowFullAd(AdmobShown shown)
    {
        shown?.Invoke(AdmobType.Interstitial);
    }
}
