// Stand-in for the AMoAd ad SDK (web view interstitial): prints what was asked.
public class AD_AMoAdManager
{
    public static AD_AMoAdManager ins = new AD_AMoAdManager();

    public void HideWebviewInterstitial()
    {
        System.Console.WriteLine("AMoAd HideWebviewInterstitial");
    }
}
